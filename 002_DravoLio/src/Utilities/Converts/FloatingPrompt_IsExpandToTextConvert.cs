/*
 * Builds the label of an expand/collapse toggle from an expanded flag and, optionally, a
 * dictionary of prompt entries. The first binding value must be a bool, or the label is empty.
 * ConvertBack throws, so the binding has to be one-way.
 */
using DravoLio.Properties;
using DravoLio.Utilities.Helpers;
using DravoLio.Views.Pojo;
using NGettext.Wpf;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DravoLio.Utilities.Converts
{
    public class FloatingPrompt_IsExpandToTextConvert : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length > 0 && values[0] is bool)
            {
                string str = string.Empty;

                if ((bool)values[0] == true)
                {
                    str = Translation._("收起");
                }
                else
                {
                    str = Translation._("展开");
                    // The count is shown only while collapsed and only with two or more entries.
                    // For example, three entries give the expand label followed by " (3)", while a
                    // single entry leaves the bare label.
                    if (values.Length > 1 && values[1] is Dictionary<string,string>)
                    {
                        Dictionary<string, string> ds = (Dictionary<string, string>)values[1];
                        if(ds.Count >= 2)
                            str += " (" + ds.Count + ")";
                    }
                }

                return str;
            }
            else
            {
                return string.Empty;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
