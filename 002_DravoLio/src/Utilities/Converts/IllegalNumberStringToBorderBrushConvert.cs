/*
 * Validates a text box value as a non-negative number through a multi-binding of the text, the
 * control and a floating prompt holder, with the field label as the parameter. On bad input it
 * posts an error prompt keyed by the control and returns the "IconRed" brush from application
 * resources. On good or empty input it removes that prompt and returns the default foreground
 * brush.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using static Telerik.Windows.Controls.VisualStudio2013Palette;
using DravoLio.Views.Pojo;
using NGettext.Wpf;

namespace DravoLio.Utilities.Converts
{
    public class IllegalNumberStringToBorderBrushConvert : IMultiValueConverter
    {
        private static SolidColorBrush normalBrush = new SolidColorBrush(Palette.DefaultForegroundColor);

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The three values and the string parameter must all be present with these types.
            // Otherwise no check runs and no prompt is touched.
            if (values.Length == 3 && values[0] is string && values[1] is Control && values[2] is FloatingPromptPojo && parameter is string)
            {
                var text = (string)values[0];
                var control = (Control)values[1];
                var floatingPrompt = (FloatingPromptPojo)values[2];
                // Double.Parse uses the current culture. "abc" throws and is reported in the catch
                // as not a number, while "-2" parses and is reported as negative. The control's
                // hash code string keys the prompt, so each control has one entry.
                try
                {
                    if (!string.IsNullOrEmpty(text) && Double.Parse(text) < 0)
                    {
                        floatingPrompt.UpdatePrompt(control.GetHashCode().ToString(), "<b>" + parameter + "</b> : " + string.Format(Translation._("\"{0}\" 不能输入负数"), text), FloatingPromptPojo.PromptType.Errors);
                        return (SolidColorBrush)Application.Current.Resources["IconRed"];
                    }
                    else
                    {
                        floatingPrompt.RemovePrompt(control.GetHashCode().ToString());
                        return normalBrush;
                    }
                }
                catch
                {
                    floatingPrompt.UpdatePrompt(control.GetHashCode().ToString(), "<b>" + parameter + "</b> : " + string.Format(Translation._("\"{0}\" 不是数字"), text), FloatingPromptPojo.PromptType.Errors);
                    return (SolidColorBrush)Application.Current.Resources["IconRed"];
                }
            }
            else
            {
                return normalBrush;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
