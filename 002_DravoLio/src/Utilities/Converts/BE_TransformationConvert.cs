/*
 * Turns four log-transformation keys into localized labels and back. Two of the keys ask for a
 * transform and two mark data already transformed.
 */
using NGettext.Wpf;
using System;
using System.Globalization;
using System.Windows.Data;

namespace DravoLio.Utilities.Converts
{
    class BE_TransformationConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                switch ((string)value)
                {
                    case "ln":
                        return Translation._("Ln 转换");
                    case "log10":
                        return Translation._("Log10 转换");
                    case "ln-transformed":
                        return Translation._("已进行 Ln 转换");
                    case "log10-transformed":
                        return Translation._("已进行 Log10 转换");
                }
            }
            // Keys outside the four listed, and non-string values, are returned unchanged.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                string valueStr = (string)value;
                // Labels are translated again on each call and compared exactly, so ConvertBack
                // recognises only text in the current language. Anything else, such as text typed
                // by hand, is passed back as given.
                if (valueStr == Translation._("Ln 转换"))
                {
                    return "ln";
                }
                else if (valueStr == Translation._("Log10 转换"))
                {
                    return "log10";
                }
                else if (valueStr == Translation._("已进行 Ln 转换"))
                {
                    return "ln-transformed";
                }
                else if (valueStr == Translation._("已进行 Log10 转换"))
                {
                    return "log10-transformed";
                }
            }
            return value;
        }
    }
}
