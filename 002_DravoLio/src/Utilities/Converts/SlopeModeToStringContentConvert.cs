/*
 * Maps a SlopeMode to its translated label and back again, for WPF binding.
 */
using DravoLio.ViewModels;
using NGettext.Wpf;
using System;
using System.Globalization;
using System.Windows.Data;

namespace DravoLio.Utilities.Converts
{
    public class SlopeModeToStringContentConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is SlopeMode)
            {
                // Any SlopeMode other than FormMode gets the graph-mode label.
                if ((SlopeMode)value == SlopeMode.FormMode)
                    return Translation._("表格模式");
                else
                    return Translation._("图像模式");
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is compared with labels translated at call time, so a string that matches
            // neither label, or a value that is not a string, returns null.
            if (value is string)
            {
                if ((string)value == Translation._("表格模式"))
                    return SlopeMode.FormMode;
                else if ((string)value == Translation._("图像模式"))
                    return SlopeMode.GraphMode;
            }
            return null;
        }
    }
}
