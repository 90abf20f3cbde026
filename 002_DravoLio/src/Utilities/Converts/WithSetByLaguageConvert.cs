/*
 * A WPF binding converter that ignores the bound value and returns one of two configured integer
 * widths, picked by the UI culture of the calling thread; ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace DravoLio.Utilities.Converts
{
    public class WithSetByLaguageConvert : IValueConverter
    {
        public int CN_With { get; set; }
        public int EN_With { get; set; }

        /// <summary>
        /// 根据当前系统显示语言更改按钮的长度
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the exact culture name zh-CN selects CN_With. Names such as zh-TW or zh select
            // EN_With, and the culture argument is not consulted.
            if (System.Threading.Thread.CurrentThread.CurrentUICulture.Name == "zh-CN")
            {
                return CN_With;
            }
            else
            {
                return EN_With;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
