/*
 * Reads the bound preview command line, sets the option flags of the view model passed as
 * parameter to match it, and returns the string unchanged. An option counts as present only when
 * whitespace comes right before it, so one at the very start of the string reads as absent.
 */
using DravoLio.Utilities.Helpers;
using DravoLio.ViewModels;
using System;
using System.Windows.Data;

namespace DravoLio.Views.Converters
{
    public class PreviewArgumentCommandParameterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string commandStr = value as string;
            if (parameter is SseArgumentsViewModel) {
                SseArgumentsViewModel argument = parameter as SseArgumentsViewModel;

                if (RegexHelper.IsMatch(commandStr, "\\s-keep_tables")) {
                    argument.PsnKeepTables = true;
                } else {
                    argument.PsnKeepTables = false;
                }

                if (RegexHelper.IsMatch(commandStr, "\\s-append_columns")) {
                    argument.PsnAppendColumns = true;
                } else {
                    argument.PsnAppendColumns = false;
                }
            } else if (parameter is LinearizeArgumentsViewModel) {
                LinearizeArgumentsViewModel argument = parameter as LinearizeArgumentsViewModel;

                if (RegexHelper.IsMatch(commandStr, "\\s-keep_covariance")) {
                    argument.PsnKeepCovariance = true;
                } else {
                    argument.PsnKeepCovariance = false;
                }
            } else if (parameter is CddArgumentsViewModel) {
                CddArgumentsViewModel argument = parameter as CddArgumentsViewModel;

                // The pattern needs whitespace right before "-xv", so " -no-xv" does not match,
                // and a line holding only -no-xv sets PsnXv to false.
                if (RegexHelper.IsMatch(commandStr, "\\s-xv")) {
                    argument.PsnXv = true;
                } else {
                    argument.PsnXv = false;
                }
            }
            return commandStr;
        }
        /// <summary>
        /// Returns the edited text as it is, so a two-way binding stores it back unchanged.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

    }
}
