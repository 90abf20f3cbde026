/*
 * Defines a lookless image button with an ImageSource to display, an ICommand with its parameter
 * and target, and a string tooltip. All are dependency properties whose unset values are null.
 * Nothing here runs the command; the default style keyed by this type supplies the visuals and any
 * wiring.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DravoLio.Views.CustomControl
{
    /// <summary>
    /// Custom buton 
    /// </summary>
    public class CustomImgeButton : System.Windows.Controls.Control
    {
        public static DependencyProperty ImageSourceProperty = DependencyProperty.Register(nameof(ImageSource), typeof(ImageSource), typeof(CustomImgeButton));

        public static DependencyProperty ClickCommandProperty = DependencyProperty.Register(nameof(ClickCommand), typeof(ICommand), typeof(CustomImgeButton));
        public static DependencyProperty ClickCommandParameterProperty = DependencyProperty.Register(nameof(ClickCommandParameter), typeof(object), typeof(CustomImgeButton));
        public static DependencyProperty ClickCommandTargetProperty = DependencyProperty.Register(nameof(ClickCommandTarget), typeof(object), typeof(CustomImgeButton));
        /// <summary>
        /// Tooltip differs in case from the inherited ToolTip, which makes it a distinct string
        /// property alongside the framework one.
        /// </summary>
        public static DependencyProperty TooltipProperty = DependencyProperty.Register(nameof(Tooltip), typeof(string), typeof(CustomImgeButton));

        static CustomImgeButton()
        {
            // Without this override the control would keep the base Control's default style key
            // instead of its own.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomImgeButton), new FrameworkPropertyMetadata(typeof(CustomImgeButton)));
        }

        public ImageSource ImageSource { get { return (ImageSource)GetValue(ImageSourceProperty); } set { SetValue(ImageSourceProperty, value); } }

        public ICommand ClickCommand { get { return (ICommand)GetValue(ClickCommandProperty); } set { SetValue(ClickCommandProperty, value); } }
        public object ClickCommandParameter { get { return GetValue(ClickCommandParameterProperty); } set { SetValue(ClickCommandParameterProperty, value); } }
        public object ClickCommandTarget { get { return GetValue(ClickCommandTargetProperty); } set { SetValue(ClickCommandTargetProperty, value); } }
        public string Tooltip { get { return (string)GetValue(TooltipProperty); } set { SetValue(TooltipProperty, value); } }
    }
}
