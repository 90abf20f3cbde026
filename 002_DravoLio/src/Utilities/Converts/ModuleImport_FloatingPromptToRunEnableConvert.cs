/*
 * Decides whether the run command is enabled from a bool flag and up to two dictionaries of prompt
 * entries bound alongside it. Running is allowed only when the flag is true and every dictionary
 * that is checked is empty. A first value that is not a bool yields false.
 */
using System;
using System.Collections.Generic;

namespace DravoLio.Utilities.Converts
{
    /// <summary>
    /// ModuleImport 浮动提示 运行模式转换
    /// </summary>
    public class ModuleImport_FloatingPromptToRunEnableConvert : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length > 0 && values[0] is bool)
            {
                switch (values.Length)
                {
                    case 1:
                        return (Boolean)values[0];
                    case 2:
                        // A second value that is not a dictionary is ignored and the flag alone
                        // decides; for example, (true, null) gives true.
                        if (values[1] is Dictionary<string, string>)
                        {
                            Dictionary<string, string> ds = (Dictionary<string, string>)values[1];
                            return ((Boolean)values[0]) && ds.Count == 0;
                        }
                        else
                        {
                            return (Boolean)values[0];
                        }
                    case 3:
                        if (values[1] is Dictionary<string, string> && values[2] is Dictionary<string, string>)
                        {
                            Dictionary<string, string> ds = (Dictionary<string, string>)values[1];
                            Dictionary<string, string> dw = (Dictionary<string, string>)values[2];
                            // Both dictionaries must be empty; for example, (true, one entry, no
                            // entries) gives false.
                            return ((Boolean)values[0]) && ds.Count == 0 && dw.Count == 0;
                        }
                        else
                        {
                            return (Boolean)values[0];
                        }
                    default:
                        // With four or more values the dictionaries are not checked and only the
                        // flag counts.
                        return (Boolean)values[0];
                }
            }
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
