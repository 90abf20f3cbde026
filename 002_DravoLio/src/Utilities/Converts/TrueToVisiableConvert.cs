using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DravoLio.Utilities.Converts
{
    /// <summary>
    /// Shows an element only while the bound value is true; false or any non-bool value collapses
    /// it, so it takes no room.
    /// </summary>
    public class TrueToVisiableConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool && (bool)value)
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
