/*
 * Turns module and step keys used in headers into translated display names through a lookup table
 * that is built once per converter instance.
 */
using DravoLio.ViewModels;
using NGettext.Wpf;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;

namespace DravoLio.Utilities.Converts
{
    /// <summary>
    /// 模型参数 数据头部标题
    /// </summary>
    public class ModuleHeaderKeyToNameConvert : System.Windows.Data.IValueConverter
    {
        Dictionary<string, string> dic;        
        public ModuleHeaderKeyToNameConvert()
        {
            // Translation._ runs here in the constructor, so each name is fixed in the language
            // active when the converter was created. Keys compare case-sensitively: "2cp" matches
            // but "2CP" does not.
            dic = new Dictionary<string, string>
            {              
                { "DataProcess", Translation._("数据处理") },               
                { "BQL", Translation._("BQL 处理") },               
                { "Split", Translation._("数据切分") },         
                { "NCA", Translation._("PK 非房室分析 (NCA)") },
                { "IVBolus", Translation._("血管内推注 (IV Bolus)") },                
                { "IVInfusion", Translation._("血管内滴注 (IV Infusion)") },             
                { "Extravenous", Translation._("血管外给药 (Extravenous)") },             
                { "PK", Translation._("PK 房室分析 (CA)") },
                { "1cp", Translation._("一室模型") },
                { "2cp", Translation._("二室模型") },
                { "3cp", Translation._("三室模型") },    
                { "noLag", Translation._("无延迟") },
                { "withLag", Translation._("有延迟") },      
                { "BE", Translation._("生物等效性分析 (BE)") },              
                { "ABE", Translation._("平均生物等效性分析 (ABE)") },
                {"run (nmgo)", Translation._("运行 (nmgo)")},
                {"run (execute)", Translation._("运行 (execute)")},
            };
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            if(value is string)
            {
                string s = (string)value;
                // A string key missing from the table is shown as it is, so "MyStep" stays
                // "MyStep" and unknown headers still display.
                if (dic.ContainsKey(s))
                {
                    return dic[s];
                }
                else
                {
                    return s;
                }              
            }
            // Non-string values, including null, are returned unchanged. ConvertBack throws, so
            // the binding must be one-way.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
