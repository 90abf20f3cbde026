/*
 * Turns dose import modes and dose type keys into translated labels for display, and maps those
 * labels back. Both converters compare against Translation._ results at call time, so a label
 * converts back only while the current language yields the same text that was shown.
 */
using DravoLio.ViewModels;
using NGettext.Wpf;
using System;
using System.Windows.Data;

namespace DravoLio.Utilities.Converts
{
    /// <summary>
    /// TabControl 标题 模式 转换
    /// </summary>
    public class DoseModeToStringContentConvert : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any DoseImportMode other than ImportMode gets the input-mode label, and a value that
            // is not a DoseImportMode gives an empty string.
            if (value is DoseImportMode)
            {
                if((DoseImportMode)value == DoseImportMode.ImportMode){
                    return Translation._("导入模式");
                }
                else
                {
                    return Translation._("输入模式");
                }
            }
            else
            {
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string)
            {
                if ((string)value == Translation._("导入模式"))
                {
                    return DoseImportMode.ImportMode;
                }
                else if ((string)value == Translation._("输入模式"))
                {
                    return DoseImportMode.InputMode;
                }
            }

            // Text that matches neither label, and any non-string value, converts back to null
            // rather than to a default mode.
            return null;
        }
    }

    /// <summary>
    /// 给药信息 模式 转换
    /// </summary>
    public class DoseTypeKeyToNameConvert : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(value is string)
            {
                if((string)value == "ns")
                {
                    return Translation._("非稳态");
                }
                else if((string)value == "ss")
                {
                    return Translation._("稳态");
                }
            }

            // Keys other than "ns" and "ss", and non-string values, pass through unchanged, so
            // ConvertBack can hand them back as they were.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(value is string)
            {
                if((string)value == Translation._("非稳态"))
                {
                    return "ns";
                }
                else if((string)value == Translation._("稳态"))
                {
                    return "ss";
                }
            }

            // Unmatched text is returned as entered, mirroring Convert.
            return value;
        }
    }
}
