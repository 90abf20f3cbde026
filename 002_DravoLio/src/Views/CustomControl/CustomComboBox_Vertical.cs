/*
 * Like the horizontal combo box control in this folder, this is a lookless control that carries a
 * title, combo box data and a command as dependency properties, drawn by the default style keyed
 * to this type. It adds SelectedIndex, and its SelectedItem callback writes back null as well.
 * Every change callback writes the new value back with SetCurrentValue so outside bindings stay
 * attached. The Text callback replaces null with an empty string.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DravoLio.Views.CustomControl
{
    public class CustomComboBox_Vertical : Control
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(CustomComboBox_Vertical));

        /// <summary>
        /// String-typed property registered under the name ToolTip. Code typed as this class
        /// reaches it instead of the inherited FrameworkElement.ToolTip.
        /// </summary>
        public static readonly DependencyProperty ToolTipProperty =
            DependencyProperty.Register("ToolTip", typeof(string), typeof(CustomComboBox_Vertical));

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(CustomComboBox_Vertical));

        /// <summary>
        /// The three size properties have no metadata, so each starts at 0.0 until the style or a
        /// caller sets it.
        /// </summary>
        public static readonly DependencyProperty TitleWidthProperty =
            DependencyProperty.Register("TitleWidth", typeof(double), typeof(CustomComboBox_Vertical));

        public static readonly DependencyProperty ComboBoxWidthProperty =
            DependencyProperty.Register("ComboBoxWidth", typeof(double), typeof(CustomComboBox_Vertical));

        public static readonly DependencyProperty ComboBoxHeightProperty =
            DependencyProperty.Register("ComboBoxHeight", typeof(double), typeof(CustomComboBox_Vertical));

        public static readonly DependencyProperty ItemsSourceProperty = 
            DependencyProperty.Register("ItemsSource", typeof(object), typeof(CustomComboBox_Vertical), new PropertyMetadata(null, OnItemsSourcePropertyChanged));

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(CustomComboBox_Vertical), new PropertyMetadata(null, OnSelectedItemPropertyChanged));

        /// <summary>
        /// Defaults to 0, not the -1 that WPF selectors use for no selection, so until it is set it
        /// reports the first position. The callback runs only on later changes.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register("SelectedIndex", typeof(int), typeof(CustomComboBox_Vertical), new PropertyMetadata(0, OnSelectedIndexPropertyChanged));

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(CustomComboBox_Vertical), new PropertyMetadata(null, OnTextPropertyChanged));

        public static readonly DependencyProperty DisplayMemberPathProperty =
            DependencyProperty.Register("DisplayMemberPath", typeof(string), typeof(CustomComboBox_Vertical));

        /// <summary>
        /// Starts at ScrollBarVisibility.Disabled, the enum's zero value, because no default is
        /// registered.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty =
            DependencyProperty.Register("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(CustomComboBox_Vertical));

        static CustomComboBox_Vertical()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomComboBox_Vertical), new FrameworkPropertyMetadata(typeof(CustomComboBox_Vertical)));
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
        /// LengthConverter accepts unit strings and Auto in XAML. For example, "12pt" converts to
        /// 16 device-independent pixels and "Auto" becomes NaN.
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

        public int SelectedIndex 
        {
            get { return (int)this.GetValue(SelectedIndexProperty); }
            set { this.SetValue(SelectedIndexProperty, value); }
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
        /// Writes the new list back as the current value, so a binding on ItemsSource is kept
        /// rather than replaced.
        /// </summary>
        private static void OnItemsSourcePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as CustomComboBox_Vertical).SetCurrentValue(ItemsSourceProperty, args.NewValue);
        }

        /// <summary>
        /// Unlike the horizontal version, null is written back as well, so clearing the selection
        /// goes through the same SetCurrentValue path.
        /// </summary>
        private static void OnSelectedItemPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as CustomComboBox_Vertical).SetCurrentValue(SelectedItemProperty, args.NewValue);
        }

        /// <summary>
        /// The property is registered as int, so NewValue is always a boxed int and the unboxing
        /// cast succeeds.
        /// </summary>
        private static void OnSelectedIndexPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as CustomComboBox_Vertical).SetCurrentValue(SelectedIndexProperty, (int)args.NewValue);
        }

        /// <summary>
        /// Null becomes an empty string. The write of "" re-enters here, takes the string branch
        /// and writes the same "", which raises no further change. The registered default stays
        /// null until the first assignment.
        /// </summary>
        private static void OnTextPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == null)
            {
                (obj as CustomComboBox_Vertical).SetCurrentValue(TextProperty, "");
                return;
            }

            // Every non-null value passes this test, since a string-typed property rejects other
            // types before the callback runs.
            if (args.NewValue is string)
            {
                (obj as CustomComboBox_Vertical).SetCurrentValue(TextProperty, (string)args.NewValue);
            }
        }
    }
}
