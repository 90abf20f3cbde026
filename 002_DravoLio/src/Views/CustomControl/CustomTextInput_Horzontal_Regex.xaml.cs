/*
 * A text input that adds an error message, a validation pattern string and a command to its base
 * class. It forwards keyboard focus from the control to a Telerik masked input named focusElement
 * inside the template supplied by the default style keyed to this type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DravoLio.ViewModels;

namespace DravoLio.Views.CustomControl
{
    public class CustomTextInput_Horzontal_Regex : CustomTextInput
    {
        public static readonly DependencyProperty ErrorMessageProperty = 
            DependencyProperty.Register("ErrorMessage", typeof(string), typeof(CustomTextInput_Horzontal_Regex));
        public static readonly DependencyProperty ValidationRegexProperty = 
            DependencyProperty.Register("ValidationRegex", typeof(string), typeof(CustomTextInput_Horzontal_Regex));
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(CustomTextInput_Horzontal_Regex));
 
        static CustomTextInput_Horzontal_Regex()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomTextInput_Horzontal_Regex), new FrameworkPropertyMetadata(typeof(CustomTextInput_Horzontal_Regex)));
        }

        /// <summary>
        /// The handler is attached after the base has applied the template, so the focusElement
        /// part it looks up can exist.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.GotFocus += this.CustomTextInput_Horzontal_GotFocus;
        }

        /// <summary>
        /// Looks up focusElement in the applied template each time focus arrives. The template must
        /// contain a RadMaskedTextInput with that name, or the cast gives null and the call throws.
        /// </summary>
        private void CustomTextInput_Horzontal_GotFocus(object sender, RoutedEventArgs e)
        {
            (this.Template.FindName("focusElement", this) as Telerik.Windows.Controls.RadMaskedTextInput).Focus();
        }

        public string ErrorMessage
        {
            get { return (string)this.GetValue(ErrorMessageProperty); }
            set { this.SetValue(ErrorMessageProperty, value); }
        }

        /// <summary>
        /// Kept only as a string; this class never matches text against it.
        /// </summary>
        public string ValidationRegex
        {
            get { return (string)this.GetValue(ValidationRegexProperty); }
            set { this.SetValue(ValidationRegexProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)this.GetValue(CommandProperty); }
            set { this.SetValue(CommandProperty, value); }
        }
    }
}
