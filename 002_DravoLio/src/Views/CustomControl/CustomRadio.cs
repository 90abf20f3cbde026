/*
 * Defines a lookless radio-style control with a checked flag, a caption, a string tooltip and a
 * group name as dependency properties. IsChecked starts false and has a change callback. The
 * template keyed by this type provides the visuals and any grouping.
 */
using System.Windows;
using System.Windows.Controls;

namespace DravoLio.Views.CustomControl
{
    /// <summary>
    /// 单选
    /// </summary>
    public class CustomRadio : System.Windows.Controls.Control
    {
        public static DependencyProperty IsCheckedProperty = DependencyProperty.Register(nameof(IsChecked), typeof(bool), typeof(CustomRadio), new PropertyMetadata(false, OnIsCheckedPropertyChanged));
        public static DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(CustomRadio));
        public static DependencyProperty ToolTipProperty = DependencyProperty.Register(nameof(ToolTip), typeof(string), typeof(CustomRadio));
        /// <summary>
        /// GroupName is only stored; no code here unchecks other controls that share the name.
        /// </summary>
        public static DependencyProperty GroupNameProperty = DependencyProperty.Register(nameof(GroupName), typeof(string), typeof(CustomRadio));

        static CustomRadio()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomRadio), new FrameworkPropertyMetadata(typeof(CustomRadio)));
        }

        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string ToolTip { get => (string)GetValue(ToolTipProperty); set => SetValue(ToolTipProperty, value); }
        public string GroupName { get => (string)GetValue(GroupNameProperty); set => SetValue(GroupNameProperty, value); }

        /// <summary>
        /// Writes the new IsChecked value back with SetCurrentValue, which keeps any binding in
        /// place. The value is equal, so no further change is raised and this ends after one call.
        /// </summary>
        private static void OnIsCheckedPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as CustomRadio).SetCurrentValue(IsCheckedProperty, (bool)args.NewValue);
        }
    }
}
