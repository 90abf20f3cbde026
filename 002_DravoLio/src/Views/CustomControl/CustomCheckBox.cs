/*
 * A lookless check box control: it declares a caption, a string tooltip and a checked flag as
 * dependency properties, and all of its visuals come from the default style keyed to this type.
 */
using System.Windows;
using System.Windows.Controls;

namespace DravoLio.Views.CustomControl
{
    public class CustomCheckBox : Control
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(CustomCheckBox));

        public static readonly DependencyProperty ToolTipProperty =
            DependencyProperty.Register("ToolTip", typeof(string), typeof(CustomCheckBox));

        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(CustomCheckBox), new PropertyMetadata(false, OnIsCheckedPropertyChanged));

        static CustomCheckBox()
        {
            // Makes WPF look up the style keyed to CustomCheckBox rather than the one for the base
            // Control. Without a matching style the control gets no template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomCheckBox), new FrameworkPropertyMetadata(typeof(CustomCheckBox)));
        }

        public string Text
        {
            get { return (string)this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        public string ToolTip
        {
            get { return (string)this.GetValue(ToolTipProperty); }
            set { this.SetValue(ToolTipProperty, value); }
        }

        public bool IsChecked
        {
            get { return (bool)this.GetValue(IsCheckedProperty); }
            set { this.SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// Writes the new value back with SetCurrentValue, which keeps any binding on IsChecked in
        /// place instead of replacing it.
        /// </summary>
        private static void OnIsCheckedPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as CustomCheckBox).SetCurrentValue(IsCheckedProperty, args.NewValue);
        }
    }
}
