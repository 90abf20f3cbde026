/*
 * Shows weighting scheme keys as their weight formulas and turns formula text back into keys,
 * using one static table shared by every instance.
 */
using System;
using System.Collections.Generic;

namespace DravoLio.Utilities.Converts
{
    /// <summary>
    /// 权重系数转换
    /// </summary>
    public class PK_WeightCoefficientConvert : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Values must stay unique for ConvertBack to be unambiguous, since it returns the key of
        /// the first matching entry.
        /// </summary>
        private static Dictionary<string, string> _dictionary = new Dictionary<string, string>
        {
            { "uniform", "1" },
            { "y_observed", "1/C" },
            { "y_hat", "1/Cpred" },
            { "y_observed_sqt", "1/C/C" },
            { "y_hat_sqt", "1/Cpred/Cpred" },
        };

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string)
            {
                string str = (string)value;
                // Known keys map to formulas, so "y_observed_sqt" gives "1/C/C". Unknown strings
                // and non-string values are returned unchanged.
                if (_dictionary.ContainsKey(str))
                {
                    return _dictionary[str];
                }
            }

            return value;
        }

        /// <summary>
        /// Reverse lookup by formula text, e.g. "1/Cpred" gives "y_hat"; unmatched text is returned
        /// as entered.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string)
            {
                string str = (string)value;
                if (_dictionary.ContainsValue(str))
                {
                    // ContainsValue and this loop each scan the table, so a match costs two passes
                    // over its five entries.
                    foreach (var item in _dictionary)
                    {
                        if (item.Value == str)
                        {
                            return item.Key;
                        }
                    }
                }
            }
            return value;
        }        
    }
}
