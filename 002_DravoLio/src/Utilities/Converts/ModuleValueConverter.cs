/*
 * Holds two converters that choose visuals from a bool and a string parameter naming what is
 * wanted. ModuleEnabledToViewConverter returns either a glyph character or a green or red brush
 * for the enabled state. ModuleMappingColorConverter returns the necessary or optional header and
 * body backgrounds from application resources. For any other parameter, a non-bool value or a
 * non-string parameter, both return the input value unchanged.
 */
using System;

namespace DravoLio.Utilities.Converts
{
    #region 激活模块
    /// <summary>
    /// 激活模块 转换器
    /// </summary>
    public class ModuleEnabledToViewConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Both brushes are looked up with FindResource when the converter is constructed, so
        /// IconGreen and IconRed must already be in the application resources or construction
        /// throws.
        /// </summary>
        private System.Windows.Media.SolidColorBrush greenBrush = (System.Windows.Media.SolidColorBrush)System.Windows.Application.Current.FindResource("IconGreen");
        private System.Windows.Media.SolidColorBrush redBrush = (System.Windows.Media.SolidColorBrush)System.Windows.Application.Current.FindResource("IconRed");
        // 图标 转换

        private const string INSTALL_GLYPH_CODE = "&#xee3c;";

        /// <summary>
        /// Both glyph constants must keep the exact form "&amp;#x", four hex digits, then ";",
        /// because Convert reads the four characters that follow the first three.
        /// </summary>
        private const string NOT_INSTALL_GLYPH_CODE = "&#xee3e;";

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool && parameter is string)
            {
                bool b = (bool)value;
                string p = (string)parameter;
                switch (p)
                {
                    case "glyph":
                        string glyphCode;
                        if (b)
                            glyphCode = INSTALL_GLYPH_CODE;
                        else
                            glyphCode = NOT_INSTALL_GLYPH_CODE;

                        // Substring(3, 4) skips "&#x" and takes the hex digits, e.g. "&#xee3c;"
                        // gives "ee3c", which is parsed to U+EE3C and returned as a one-character
                        // string.
                        return ((char)int.Parse(glyphCode.Substring(3, 4), System.Globalization.NumberStyles.HexNumber)).ToString();
                    // The returned brushes are the instances captured at construction, so a later
                    // change to the IconGreen or IconRed resources does not reach this converter.
                    case "foreground":
                        if (b)
                            return greenBrush;
                        else
                            return redBrush;
                }
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
    #endregion

    #region 模块映射
    /// <summary>
    /// 通用于数据列映射 (ModuleMapping)
    /// </summary>
    public class ModuleMappingColorConverter : System.Windows.Data.IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool && parameter is string)
            {
                bool b = (bool)value;
                string p = (string)parameter;
                switch (p)
                {
                    case "header":
                        if (b)
                        {
                            // Resources here are read through the dictionary indexer on each call,
                            // so a missing key gives null instead of throwing, unlike the
                            // FindResource lookups in the converter above.
                            return System.Windows.Application.Current.Resources["NecessaryHeaderBackground"];
                        }
                        else
                        {
                            return System.Windows.Application.Current.Resources["OptionalHeaderBackground"];
                        }
                    case "body":
                        if (b)
                        {
                            return System.Windows.Application.Current.Resources["NecessaryBodyBackground"];
                        }
                        else
                        {
                            return System.Windows.Application.Current.Resources["OptionalBodyBackground"];
                        }
                }
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    #endregion
}
