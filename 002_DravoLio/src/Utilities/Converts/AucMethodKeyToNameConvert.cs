/*
 * Maps the three AUC method keys to display labels for a WPF binding, and maps the labels back.
 * For example, "linearup-logdown" shows as "Linear Up Log Down" and converts back to the same key.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace DravoLio.Utilities.Converts
{
    public class AucMethodKeyToNameConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                switch ((string)value)
                {
                    case "linear":
                        return "Linear";
                    case "log":
                        return "Log";
                    case "linearup-logdown":
                        return "Linear Up Log Down";
                    // An unknown key gives null instead of passing through, so the bound control
                    // shows nothing. Non-string values pass through below.
                    default:
                        return null;
                }
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                switch ((string)value)
                {
                    case "Linear":
                        return "linear";
                    case "Log":
                        return "log";
                    case "Linear Up Log Down":
                        return "linearup-logdown";
                    // Label matching is exact and case-sensitive, so "linear" given to ConvertBack
                    // is not a known label and returns null.
                    default:
                        return null;
                }
            }
            return value;
        }
    }
}
