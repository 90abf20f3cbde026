/*
 * Binds a boolean to whether a formula string contains a "+1" or "-1" term, and adds or removes
 * that term when the boolean changes. Convert stores the formula it was given and ConvertBack
 * edits that stored copy. ConvertBack therefore relies on Convert having run first on the same
 * instance.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Data;

namespace DravoLio.Utilities.Converts
{
    public class BE_InterceptToFormulaConvert : IValueConverter
    {
        /// <summary>
        /// Holds the formula last seen by Convert. ConvertBack edits it and keeps the result, so
        /// later toggles build on the edited text.
        /// </summary>
        private string currentFormula;
        /// <summary>
        /// Matches "+1" or "-1", with optional spaces after the sign, anywhere in the formula, but
        /// not the start of a longer number such as "+10". The result of Convert is whether this
        /// term is present.
        /// </summary>
        private Regex regex = new Regex(@"(\+[ ]*1(?![\d.]))|(-[ ]*1(?![\d.]))");

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                currentFormula = (string)value;
                return regex.IsMatch(currentFormula);
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                bool isIntercept = (bool)value;
                if (isIntercept && !regex.IsMatch(currentFormula))
                {
                    currentFormula += " -1";
                }
                else if (!isIntercept && regex.IsMatch(currentFormula))
                {
                    // Removes one match per pass and then rescans, because each Remove shifts the
                    // indexes of later matches. For example, "y ~ x + 1 - 1" becomes "y ~ x  - 1"
                    // and then "y ~ x  ".
                    while (true)
                    {
                        bool replaced = false;
                        foreach (var item in regex.Matches(currentFormula))
                        {
                            currentFormula = currentFormula.Remove(((Match)item).Index, ((Match)item).Length);
                            replaced = true;
                            break;
                        }
                        if (!replaced) break;
                    }
                }
            }
            return currentFormula;
        }
    }
}
