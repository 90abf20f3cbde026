/*
 * Turns a bool binding value into a foreground brush for menu items: true gives opaque white,
 * false gives opaque dark grey. Null or non-bool values return UnsetValue so the binding falls
 * back to its default. ConvertBack never produces a value.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace dravolio_manager.Utility
{
    public class MenuItemForegroundConvert: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value == null || !(value is bool))
                return System.Windows.DependencyProperty.UnsetValue;
            

            Brush brush;
            string foreGroundColor = "";
            if ((bool)value)
            {
                foreGroundColor = "#FFFFFFFF";
            }
            else
            {
                foreGroundColor = "#FF555555";
            }
            // The strings are #AARRGGBB, where FF alpha means fully opaque; a new brush is created
            // on every call.
            brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(foreGroundColor));
            return brush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Brush brush = (Brush)value;
            return System.Windows.DependencyProperty.UnsetValue;

        }
    }
}
