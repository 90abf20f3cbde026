/*
 * Checks that a code typed into a text box starts with a letter, using the same multi-binding
 * shape as the number validator: text, control, prompt holder, and a field label parameter. A
 * failing value posts an error prompt keyed by the control's hash code and returns the red
 * resource brush. A passing or empty value clears the prompt.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using DravoLio.Views.Pojo;
using static Telerik.Windows.Controls.VisualStudio2013Palette;
using NGettext.Wpf;

namespace DravoLio.Utilities.Converts
{
    public class IllegalStateCodeToBorderBrushConvert : IMultiValueConverter
    {
        private static SolidColorBrush normalBrush = new SolidColorBrush(Palette.DefaultForegroundColor);

        /// <summary>
        /// Only the first character is tested, because the pattern has no end anchor. "A1" and "A
        /// 1" pass, while "1A" and " A" fail.
        /// </summary>
        private static Regex codeRegex = new Regex(@"^[a-zA-Z]\S*");

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length == 3 && values[0] is string && values[1] is Control && values[2] is FloatingPromptPojo && parameter is string)
            {
                var text = (string)values[0];
                var control = (Control)values[1];
                var floatingPrompt = (FloatingPromptPojo)values[2];
                if (string.IsNullOrEmpty(text) || codeRegex.IsMatch(text))
                {
                    floatingPrompt.RemovePrompt(control.GetHashCode().ToString());
                    return normalBrush;
                }
                else
                {
                    floatingPrompt.UpdatePrompt(control.GetHashCode().ToString(), "<b>" + parameter + "</b> : " + string.Format(Translation._("\"{0}\" 不符合规则，必须要字母开头"), text), FloatingPromptPojo.PromptType.Errors);
                    return (SolidColorBrush)Application.Current.Resources["IconRed"];
                }
            }
            return normalBrush;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
