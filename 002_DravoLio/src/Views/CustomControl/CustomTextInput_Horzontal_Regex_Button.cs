/*
 * Derives from CustomTextInput_Horzontal_Regex, registers its own default style key and forwards
 * focus the control receives to the masked input named focusElement in its template.
 */
using System.Windows;
using Telerik.Windows.Controls;

namespace DravoLio.Views.CustomControl
{
    public class CustomTextInput_Horzontal_Regex_Button : CustomTextInput_Horzontal_Regex
    {
        static CustomTextInput_Horzontal_Regex_Button()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomTextInput_Horzontal_Regex_Button), new FrameworkPropertyMetadata(typeof(CustomTextInput_Horzontal_Regex_Button)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.GotFocus += this.CustomTextInput_Horzontal_GotFocus;
        }

        /// <summary>
        /// The template must hold a RadMaskedTextInput named focusElement, or the as-cast yields
        /// null and the Focus call throws.
        /// </summary>
        private void CustomTextInput_Horzontal_GotFocus(object sender, RoutedEventArgs e)
        {
            (this.Template.FindName("focusElement", this) as RadMaskedTextInput).Focus();
        }
    }
}
