/*
 * Keeps the preview command line of the view model passed as the converter parameter in step with
 * its option flags, and returns the bound value unchanged. SSE arguments toggle -keep_tables and
 * -append_columns from their flags, and linearize arguments toggle -keep_covariance. CDD arguments
 * use the bound boolean to choose between -xv and -no-xv. A missing option is appended after a
 * space, and a present one is removed together with the character before it.
 */
using DravoLio.Utilities.Helpers;
using DravoLio.ViewModels;
using System;
using System.Text.RegularExpressions;
using System.Windows.Data;

namespace DravoLio.Views.Converters
{
    public class ArgumentCommandParameterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is unboxed before the parameter is checked, so a null or non-boolean value
            // throws even when no branch uses it.
            bool result = (bool)value;
      
            if (parameter is SseArgumentsViewModel) {
                SseArgumentsViewModel argument = parameter as SseArgumentsViewModel;
                string commandStr = argument.PsnPreviewArguments;
                string keepTablesStr = "-keep_tables";
                if (argument.PsnKeepTables) {
                    if (!commandStr.Contains(keepTablesStr)) {
                        commandStr = commandStr + " " + keepTablesStr;
                    }
                } else {
                    if (commandStr.Contains(keepTablesStr)) {
                        int keepTablesIndex = commandStr.IndexOf(keepTablesStr);
                        // For "run -keep_tables -x", IndexOf gives 4 and Remove(3, 13) drops the
                        // space and the option, leaving "run -x".
                        commandStr = commandStr.Remove(keepTablesIndex - 1, keepTablesStr.Length + 1);
                    }
                }

                string appendColumnsStr = "-append_columns";
                if (argument.PsnAppendColumns) {
                    if (!commandStr.Contains(appendColumnsStr)) {
                        commandStr = commandStr + " " + appendColumnsStr;
                    }
                } else {
                    if (commandStr.Contains(appendColumnsStr)) {
                        int appendColumnsIndex = commandStr.IndexOf(appendColumnsStr);
                        commandStr = commandStr.Remove(appendColumnsIndex - 1, appendColumnsStr.Length + 1);
                    }
                }
                // The SSE branch edits a local copy and assigns the property once; the other
                // branches assign PsnPreviewArguments after each change.
                argument.PsnPreviewArguments = commandStr;
            } else if (parameter is LinearizeArgumentsViewModel) {
                LinearizeArgumentsViewModel argument = parameter as LinearizeArgumentsViewModel;
                string keepCovarianceStr = "-keep_covariance";
                if (argument.PsnKeepCovariance) {
                    if (!argument.PsnPreviewArguments.Contains(keepCovarianceStr)) {
                        argument.PsnPreviewArguments = argument.PsnPreviewArguments + " " + keepCovarianceStr;
                    }
                } else {
                    if (argument.PsnPreviewArguments.Contains(keepCovarianceStr)) {
                        int keepCovarianceIndex = argument.PsnPreviewArguments.IndexOf(keepCovarianceStr);
                        argument.PsnPreviewArguments = argument.PsnPreviewArguments.Remove(keepCovarianceIndex - 1, keepCovarianceStr.Length + 1);
                    }
                }
            } else if (parameter is CddArgumentsViewModel) {
                CddArgumentsViewModel argument = parameter as CddArgumentsViewModel;

                // Only this branch reads the bound value: true strips a whitespace-led -no-xv and
                // makes sure -xv is present, and false does the reverse.
                if (result) {
                    string noXvStr = "-no-xv";
                    if (RegexHelper.IsMatch(argument.PsnPreviewArguments, "\\s-no-xv")) {
                        int noXvIndex = argument.PsnPreviewArguments.IndexOf(noXvStr);
                        argument.PsnPreviewArguments = argument.PsnPreviewArguments.Remove(noXvIndex - 1, noXvStr.Length + 1);
                    }

                    // This check runs after the removal above, so a -no-xv that was just stripped
                    // no longer makes Contains("-xv") true.
                    if (!argument.PsnPreviewArguments.Contains("-xv")) {
                        argument.PsnPreviewArguments = argument.PsnPreviewArguments + " -xv";
                    }
                } else {
                    string xvStr = "-xv";
                    // The position comes from the same "\s-xv" match, so the "-xv" inside a
                    // "-no-xv" is never the one removed.
                    if (RegexHelper.IsMatch(argument.PsnPreviewArguments, "\\s-xv")) {
                        int xvIndex = Regex.Match(argument.PsnPreviewArguments, "\\s-xv").Index + 1;
                        argument.PsnPreviewArguments = argument.PsnPreviewArguments.Remove(xvIndex - 1, xvStr.Length + 1);
                    }

                    if (!argument.PsnPreviewArguments.Contains("-no-xv")) {
                        argument.PsnPreviewArguments = argument.PsnPreviewArguments + " -no-xv";
                    }
                }
            }

            return value;
        }
        /// <summary>
        /// Passes the value back unchanged, so a two-way binding writes the same boolean to its
        /// source.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

    }
}
