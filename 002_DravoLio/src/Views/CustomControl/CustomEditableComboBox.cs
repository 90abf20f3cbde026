/*
 * Provides a templated control whose title, tooltip, command, sizes, item source, text, display
 * member path and vertical scrollbar visibility are dependency properties for its default style's
 * template to bind; the class itself holds no layout or behavior. All property identifiers are
 * registered in the static constructor, and ItemsSource and Text carry change callbacks that write
 * the value back through SetCurrentValue, with Text also turning null into an empty string. The
 * horizontal and vertical subclasses only replace the default style key, so they reuse these
 * properties under a different template.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DravoLio.Views.CustomControl
{
    public class CustomEditableComboBox : Control
    {
        
        /// <summary>
        /// Assigned once in the static constructor, which runs before any instance is created, so
        /// every instance shares these identifiers.
        /// </summary>
        public static DependencyProperty TitleProperty;
        public static DependencyProperty ToolTipProperty;
        public static DependencyProperty CommandProperty;
        public static DependencyProperty TitleWidthProperty;
        public static DependencyProperty ComboBoxWidthProperty;
        public static DependencyProperty ComboBoxHeightProperty;
        public static DependencyProperty ItemsSourceProperty;
        public static DependencyProperty TextProperty;
        public static DependencyProperty DisplayMemberPathProperty;
        public static DependencyProperty VerticalScrollBarVisibilityProperty;

        static CustomEditableComboBox()
        {
            // Properties registered without metadata take their type's default: null for the
            // string and ICommand ones, 0.0 for the sizes, and ScrollBarVisibility.Disabled for
            // the scrollbar setting.
            TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(CustomEditableComboBox));
            ToolTipProperty = DependencyProperty.Register("ToolTip", typeof(string), typeof(CustomEditableComboBox));
            CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(CustomEditableComboBox));
            TitleWidthProperty = DependencyProperty.Register("TitleWidth", typeof(double), typeof(CustomEditableComboBox));
            ComboBoxWidthProperty = DependencyProperty.Register("ComboBoxWidth", typeof(double), typeof(CustomEditableComboBox));
            ComboBoxHeightProperty = DependencyProperty.Register("ComboBoxHeight", typeof(double), typeof(CustomEditableComboBox));
            // The callback writes the new value back to the same property. Because SetValue of an
            // equal value raises no further change, this does not recurse. SetCurrentValue keeps any binding.
            ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(Object), typeof(CustomEditableComboBox), new PropertyMetadata(null, new PropertyChangedCallback(OnItemsSourcePropertyChanged)));
            TextProperty = DependencyProperty.Register("Text", typeof(String), typeof(CustomEditableComboBox), new PropertyMetadata(null, new PropertyChangedCallback(OnTextPropertyChanged)));
            DisplayMemberPathProperty = DependencyProperty.Register("DisplayMemberPath", typeof(String), typeof(CustomEditableComboBox));
            VerticalScrollBarVisibilityProperty = DependencyProperty.Register("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(CustomEditableComboBox));
            // Points the default style lookup at this type, so the theme style keyed by
            // CustomEditableComboBox supplies the template; without it the base Control style
            // would apply.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomEditableComboBox), new FrameworkPropertyMetadata(typeof(CustomEditableComboBox)));
        }

        public new string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }

        /// <summary>
        /// Hides FrameworkElement.ToolTip with a separate string property, so code reading ToolTip
        /// through a FrameworkElement reference sees the base property, not this one.
        /// </summary>
        public new string ToolTip
        {
            get
            {
                return (string)GetValue(ToolTipProperty);
            }
            set
            {
                SetValue(ToolTipProperty, value);
            }
        }

        public new ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set
            {
                SetValue(CommandProperty, value);
            }
        }

        /// <summary>
        /// LengthConverter lets XAML give values with units such as "2cm" or "12pt", and "Auto",
        /// which becomes double.NaN.
        /// </summary>
        [TypeConverter(typeof(LengthConverter))]
        public double TitleWidth
        {
            get
            {
                return (double)GetValue(TitleWidthProperty);
            }
            set
            {
                SetValue(TitleWidthProperty, value);
            }
        }

        [TypeConverter(typeof(LengthConverter))]
        public double ComboBoxWidth
        {
            get
            {
                return (double)GetValue(ComboBoxWidthProperty);
            }
            set
            {
                SetValue(ComboBoxWidthProperty, value);
            }
        }

        [TypeConverter(typeof(LengthConverter))]
        public double ComboBoxHeight
        {
            get
            {
                return (double)GetValue(ComboBoxHeightProperty);
            }
            set
            {
                SetValue(ComboBoxHeightProperty, value);
            }
        }

        /// <summary>
        /// Typed as Object, so any value is accepted and no type check happens on assignment.
        /// </summary>
        public Object ItemsSource
        {
            get
            {
                return GetValue(ItemsSourceProperty);
            }
            set
            {
                SetValue(ItemsSourceProperty, value);
            }
        }


        public String Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }


        public String DisplayMemberPath
        {
            get
            {
                return (String)GetValue(DisplayMemberPathProperty);
            }
            set
            {
                SetValue(DisplayMemberPathProperty, value);
            }
        }


        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get
            {
                return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty);
            }
            set
            {
                SetValue(VerticalScrollBarVisibilityProperty, value);
            }
        }

        private static void OnItemsSourcePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            obj.SetCurrentValue(ItemsSourceProperty, args.NewValue);
        }

        /// <summary>
        /// Example: a binding pushes null, the callback stores "", the callback runs again with ""
        /// and stores the same value, which raises no further change. The property type is String,
        /// so the string branch covers every non-null value.
        /// </summary>
        private static void OnTextPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == null)
            {
                obj.SetCurrentValue(TextProperty, "");
            }
            else if (args.NewValue is string)
            {
                obj.SetCurrentValue(TextProperty, (string)args.NewValue);
            }
        }
    }
}
