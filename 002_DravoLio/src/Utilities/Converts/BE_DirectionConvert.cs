/*
 * Turns the sort keys "ascending" and "descending" into localized labels through NGettext's
 * Translation lookup, and turns those labels back into the keys.
 */
using NGettext.Wpf;
using System;
using System.Globalization;
using System.Windows.Data;

namespace DravoLio.Utilities.Converts
{
    public class BE_DirectionConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                switch ((string)value)
                {
                    case "ascending":
                        return Translation._("从低到高");
                    case "descending":
                        return Translation._("从高到低");
                }
            }
            // A string that is not one of the two keys falls out of the switch and is returned
            // unchanged, as is any non-string value.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                string valueStr = (string)value;
                // Each label is looked up again at call time, so the comparison uses the current
                // translation and matches what Convert produced.
                if (valueStr == Translation._("从低到高"))
                {
                    return "ascending";
                }
                else if (valueStr == Translation._("从高到低"))
                {
                    return "descending";
                }
            }
            return value;
        }
    }
}
