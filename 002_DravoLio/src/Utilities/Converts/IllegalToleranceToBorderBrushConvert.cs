/*
 * Picks a border brush for a tolerance value by passing it to ToleranceHelper.CheckTolerance. It
 * returns the normal foreground brush when the check passes and the IconRed application resource
 * when it fails.
 */
using DravoLio.Utilities.Helpers;
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace DravoLio.Utilities.Converts
{
    /// <summary>
    /// 非法容差 边框转换
    /// </summary>
    public class IllegalToleranceToBorderBrushConvert : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Each converter instance creates its own brush from the palette's default foreground
        /// color.
        /// </summary>
        private System.Windows.Media.SolidColorBrush normalBrush = new System.Windows.Media.SolidColorBrush(Telerik.Windows.Controls.VisualStudio2013Palette.Palette.DefaultForegroundColor);
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string)
            {
                if (ToleranceHelper.CheckTolerance((string)value))
                {
                    return normalBrush;
                }
                else
                {
                    return System.Windows.Application.Current.Resources["IconRed"];
                }
            }
            else if(value is int || value is float || value is double)
            {
                // Values of type int, float or double are widened to double and checked by the
                // numeric overload; for example, 5 becomes 5.0.
                if (ToleranceHelper.CheckTolerance(System.Convert.ToDouble(value)))
                {
                    return normalBrush;
                }
                else
                {
                    return System.Windows.Application.Current.Resources["IconRed"];
                }
            }
            // Any other type, including null, long or decimal, is not checked and keeps the normal
            // brush.
            return normalBrush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
