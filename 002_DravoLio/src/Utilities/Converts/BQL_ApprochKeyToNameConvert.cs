/*
 * Maps replacement approach keys "all", "conditional" and "censor" to translated labels, for a
 * single value or a whole list of strings. ConvertBack maps a label back to its key.
 */
using NGettext.Wpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace DravoLio.Utilities.Converts
{
    public class BQL_ApprochKeyToNameConvert : IValueConverter
    {
        /// <summary>
        /// The table is built per instance, so its labels are translated when the converter is
        /// created and keep that text afterwards.
        /// </summary>
        private Dictionary<string, string> _approachDic = new Dictionary<string, string>()
        {
            { "all", Translation._("全部替换") },
            { "conditional", Translation._("条件替换") },
            { "censor", Translation._("替换为 LLOQ 并删失") },
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ObservableCollection<string>)
            {
                // Builds a new collection instead of editing the source, and copies unknown
                // approaches as they are.
                ObservableCollection<string> list = new ObservableCollection<string>();
                foreach (string approach in (ObservableCollection<string>)value)
                {
                    if (_approachDic.ContainsKey(approach))
                    {
                        list.Add(_approachDic[approach]);
                    }
                    else
                    {
                        list.Add(approach);
                    }
                }
                return list;
            }
            else if (value is string)
            {
                string approach = (string)value;
                if (_approachDic.ContainsKey(approach))
                {
                    return _approachDic[approach];
                }
                return approach;
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                string approach = (string)value;
                if (_approachDic.ContainsValue(approach))
                {
                    // Finds the key by scanning for the first pair whose label equals the text. A
                    // label not in the table passes through unchanged.
                    return _approachDic.FirstOrDefault(q => q.Value == approach).Key;
                }
            }
            return value;
        }
    }
}
