/*
 * Colors a formula input's border by validating its text through FormulaHelper.CheckInput, and
 * keeps a shared FloatingPromptPojo in step with the result. Valid or empty text removes the
 * control's prompt, and invalid text with detail adds or replaces an error prompt. The binding
 * must supply the text, the control and the prompt holder in that order, and ColumnsNames must be
 * set first; otherwise the normal brush is returned and no prompt changes.
 */
using DravoLio.Utilities.Helpers;
using DravoLio.Views.Pojo;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Data;
using static DravoLio.Views.Pojo.FloatingPromptPojo;

namespace DravoLio.Utilities.Converts
{
    /// <summary>
    /// 非法表达式 边框转换
    /// </summary>
    public class IllegalFormulaToBorderBrushConvert : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// These are the column names passed to the formula check; while this is null, every
        /// conversion yields the normal brush.
        /// </summary>
        public List<string> ColumnsNames;

        private static System.Windows.Media.SolidColorBrush normalBrush = new System.Windows.Media.SolidColorBrush(Telerik.Windows.Controls.VisualStudio2013Palette.Palette.DefaultForegroundColor);
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            
            if(value.Length == 3&&
                value[0] is string &&
                value[1] is Control &&
                value[2] is FloatingPromptPojo &&
                parameter is string &&
                ColumnsNames != null)
            {
                string text = (string)value[0];
                Control control = (Control)value[1];
                FloatingPromptPojo floatingPromptPojo = (FloatingPromptPojo)value[2];
                // The parameter is read as "extra;prompt". The part before the first ';' goes to
                // the check, and the part after it becomes the bold prompt heading.
                string parameterExtra = ((string)parameter).Split(';')[0];
                string prompt = ((string)parameter).Split(';')[1];
                string[] columnsNames = this.ColumnsNames.ToArray();               
                string variablesN = string.Empty;

                if(string.IsNullOrEmpty(text) || (FormulaHelper.CheckInput(text,parameterExtra,columnsNames, ref variablesN))){                   
                    // The control's hash code keys its prompt entry, so each control owns one
                    // entry that later conversions replace or remove.
                    floatingPromptPojo.RemovePrompt(control.GetHashCode().ToString());
                    return normalBrush;
                }
                else
                {
                    if(!string.IsNullOrEmpty(variablesN))
                    {
                        // Angle brackets are escaped because the prompt text is wrapped in <b>
                        // markup, e.g. "a<b" becomes "a&lt;b".
                        variablesN = variablesN.Replace("<", "&lt;");
                        variablesN = variablesN.Replace(">", "&gt;");

                        floatingPromptPojo.UpdatePrompt(control.GetHashCode().ToString(), "<b>" + prompt + "</b> : " + variablesN, PromptType.Errors);
                    }
                    // When the check fails without filling variablesN, the border turns red but
                    // any earlier prompt for this control is left as it was.
                    return System.Windows.Application.Current.Resources["IconRed"];
                }
            }
            else
            {
                return normalBrush;
            }
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
