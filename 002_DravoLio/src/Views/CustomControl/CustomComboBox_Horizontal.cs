/*
 * A lookless control that pairs a title with a combo box, and its parts are supplied by the
 * default style keyed to this type. Layout sizes, the item list, the selection, the text and a
 * command are exposed as dependency properties for that style and for outside bindings. Three of
 * them have change callbacks that write the new value back with SetCurrentValue, which leaves
 * existing bindings intact. The Text callback also turns null into an empty string.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DravoLio.Views.CustomControl
{
    /// <summary>
    /// 왼쪽에 제목을 가진 콤보박스
    /// </summary>
    public class CustomComboBox_Horizontal : Control
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(CustomComboBox_Horizontal));

        /// <summary>
        /// String-typed property registered under the name ToolTip. Code typed as this class
        /// reaches it, not the inherited FrameworkElement.ToolTip.
        /// </summary>
        public static readonly DependencyProperty ToolTipProperty =
            DependencyProperty.Register("ToolTip", typeof(string), typeof(CustomComboBox_Horizontal));

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(CustomComboBox_Horizontal));

        /// <summary>
        /// The three size properties are registered without metadata, so each starts at 0.0 until
        /// the style or a caller sets it.
        /// </summary>
        public static readonly DependencyProperty TitleWidthProperty =
            DependencyProperty.Register("TitleWidth", typeof(double), typeof(CustomComboBox_Horizontal));

        public static readonly DependencyProperty ComboBoxWidthProperty =
            DependencyProperty.Register("ComboBoxWidth", typeof(double), typeof(CustomComboBox_Horizontal));

        public static readonly DependencyProperty ComboBoxHeightProperty =
            DependencyProperty.Register("ComboBoxHeight", typeof(double), typeof(CustomComboBox_Horizontal));

        /// <summary>
        /// Typed as object, so the property system accepts any value, null included, and the
        /// default is null.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = 
            DependencyProperty.Register("ItemsSource", typeof(object), typeof(CustomComboBox_Horizontal), new PropertyMetadata(null, OnItemsSourcePropertyChanged));
        
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(CustomComboBox_Horizontal), new PropertyMetadata(null, OnSelectedItemPropertyChanged));

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(CustomComboBox_Horizontal), new PropertyMetadata(null, OnTextPropertyChanged));

        public static readonly DependencyProperty DisplayMemberPathProperty =
            DependencyProperty.Register("DisplayMemberPath", typeof(string), typeof(CustomComboBox_Horizontal));

        /// <summary>
        /// Starts at the enum's zero value, ScrollBarVisibility.Disabled, because no default is
        /// registered.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty =
            DependencyProperty.Register("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(CustomComboBox_Horizontal));

        static CustomComboBox_Horizontal()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomComboBox_Horizontal), new FrameworkPropertyMetadata(typeof(CustomComboBox_Horizontal)));
        }

        public string Title
        {
            get { return (string)this.GetValue(TitleProperty); }
            set { this.SetValue(TitleProperty, value); }
        }

        public string ToolTip
        {
            get { return (string)this.GetValue(ToolTipProperty); }
            set { this.SetValue(ToolTipProperty, value); }
        }
        
        public ICommand Command
        {
            get { return (ICommand)this.GetValue(CommandProperty); }
            set { this.SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// LengthConverter lets XAML give these sizes as strings with units or as Auto. For
        /// example, "1in" becomes 96 device-independent pixels and "Auto" becomes NaN.
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(LengthConverter))]
        public double TitleWidth
        {
            get { return (double)this.GetValue(TitleWidthProperty); }
            set { this.SetValue(TitleWidthProperty, value); }
        }

        [System.ComponentModel.TypeConverter(typeof(LengthConverter))]
        public double ComboBoxWidth
        {
            get { return (double)this.GetValue(ComboBoxWidthProperty); }
            set { this.SetValue(ComboBoxWidthProperty, value); }
        }

        [System.ComponentModel.TypeConverter(typeof(LengthConverter))]
        public double ComboBoxHeight
        {
            get { return (double)this.GetValue(ComboBoxHeightProperty); }
            set { this.SetValue(ComboBoxHeightProperty, value); }
        }

        public object ItemsSource
        {
            get { return this.GetValue(ItemsSourceProperty); }
            set { this.SetValue(ItemsSourceProperty, value); }
        }

        public object SelectedItem
        {
            get { return this.GetValue(SelectedItemProperty); }
            set { this.SetValue(SelectedItemProperty, value); }
        }

        public string Text 
        {
            get { return (string)this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        public string DisplayMemberPath 
        {
            get { return (string)this.GetValue(DisplayMemberPathProperty); }
            set { this.SetValue(DisplayMemberPathProperty, value); }
        }

        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)this.GetValue(VerticalScrollBarVisibilityProperty); }
            set { this.SetValue(VerticalScrollBarVisibilityProperty, value); }
        }

        /// <summary>
        /// Writes the new list back as the current value, so a binding on ItemsSource stays
        /// attached.
        /// </summary>
        private static void OnItemsSourcePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as CustomComboBox_Horizontal).SetCurrentValue(ItemsSourceProperty, args.NewValue);
        }

        /// <summary>
        /// Only a non-null selection is written back. Setting SelectedItem to null still changes
        /// the value but skips the SetCurrentValue call.
        /// </summary>
        private static void OnSelectedItemPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue != null)
            {
                (obj as CustomComboBox_Horizontal).SetCurrentValue(SelectedItemProperty, args.NewValue);
            }
        }

        /// <summary>
        /// Turns null into an empty string. Trace: a binding pushes null and the callback sets "".
        /// That change fires this callback again, and the string branch writes "" once more. The
        /// value is now unchanged, so nothing further fires. Until Text is first set it keeps its
        /// null default, because the callback does not run for defaults.
        /// </summary>
        private static void OnTextPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == null)
            {
                (obj as CustomComboBox_Horizontal).SetCurrentValue(TextProperty, "");
                return;
            }

            // Every non-null value reaching here is already a string, since a string-typed
            // property rejects other types before the callback runs.
            if (args.NewValue is string)
            {
                (obj as CustomComboBox_Horizontal).SetCurrentValue(TextProperty, (string)args.NewValue);
            }
        }
    }
}
