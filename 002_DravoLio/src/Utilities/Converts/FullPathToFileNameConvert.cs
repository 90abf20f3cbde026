/*
 * Shows only the file name part of a bound path, such as "a.csv" from a full path ending in that
 * name, and passes non-strings through. ConvertBack throws.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;

namespace DravoLio.Utilities.Converts
{
    public class FullPathToFileNameConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                return Path.GetFileName((string)value);
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
