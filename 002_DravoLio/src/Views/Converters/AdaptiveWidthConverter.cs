/*
 * Shortens a label with "..." when its estimated width plus a supplied extent width exceeds 261
 * units. values[0] is the text and values[1] the extent. The estimate counts one unit per
 * character and two for each character in U+4E00–U+9FA5, and the truncation length shrinks as the
 * number of such characters grows.
 */
using DravoLio.Utilities.Helpers;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;

namespace DravoLio.Views.Converters
{
    public class AdaptiveWidthConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int itemMaxWidth = 261;
            double currentItemWidth = values[0].ToString().Length * 1;
            double currentItemExtentWidth = System.Convert.ToDouble(values[1]);
            int wordCount = GetChineseCharCount(values[0].ToString());
            if (wordCount > 0) {
                // Adds one extra unit per CJK character: for "ab中文" the length 4 becomes 4 - 2 + 4
                // = 6.
                currentItemWidth = currentItemWidth - wordCount + wordCount * 2;
            }



            int decreaseWidth = System.Convert.ToInt32(currentItemExtentWidth - 240);
            double currentTotalWidth = currentItemExtentWidth + currentItemWidth;

            if (currentTotalWidth > itemMaxWidth) {
                int spaceToBeOccupied = System.Convert.ToInt32(currentTotalWidth - itemMaxWidth);
                int truncatLimit = (int)currentItemWidth;
                if (decreaseWidth > 0) {
                    // Integer division drops remainders. With extent 250 and width 30,
                    // decreaseWidth is 10, the total is 280 and spaceToBeOccupied is 19, so
                    // non-CJK text gets the limit 15 - 0 + 1 + 1 = 17. With extent 230 and width
                    // 40, the total is 270 and the space is 9, so the limit is 20.
                    truncatLimit = 15 - wordCount + spaceToBeOccupied / 10 + decreaseWidth / 10;
                } else {
                    truncatLimit = 20 - wordCount + spaceToBeOccupied / 10;
                }

                // values[0] is overwritten in place, so the shortened text is what the method
                // returns.
                values[0] = FileHelper.StringTruncat(values[0].ToString(), truncatLimit, "...");
            }
            GetSplitStr(values[0].ToString());

            return values[0];
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private int GetChineseCharCount(string str)
        {
        
            int wordCount = 0;
            System.Text.RegularExpressions.Regex isChinese = new System.Text.RegularExpressions.Regex(@"^[\u4E00-\u9FA5]{0,}$");
            for (int i = 0; i < str.Length; i++) {
                if (isChinese.IsMatch(str[i].ToString())) {
                    wordCount++;
                }
            }

            return wordCount;
        }

        /// <summary>
        /// Maps each 1-based character position to the running width up to that point, adding 3 for
        /// a character in U+4E00–U+9FBB and 1 for any other; "a中" gives {1: 1, 2: 4}.
        /// </summary>
        private Dictionary<int, int> GetSplitStr(string str)
        {
          
            int wordCount = 0;
            Dictionary<int, int> dic = new Dictionary<int, int>();
            int resultIndex = 0;
            char[] chs = str.ToCharArray();
            foreach (char ch in chs) {
                if (ch >= 0x4E00 && ch <= 0x9FBB) {
                    wordCount = wordCount + 2;
                }
                wordCount++;
                resultIndex++;
                dic.Add(resultIndex, wordCount);
            }
            return dic;
        }
    }
}
