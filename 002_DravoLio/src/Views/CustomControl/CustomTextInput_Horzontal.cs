/*
 * Adds nothing to CustomTextInput except its own default style key, so a separate template applies
 * to the same title, text and width properties.
 */
using System.Windows;
using System.Windows.Controls;

namespace DravoLio.Views.CustomControl
{
    /// <summary>
    /// 水平输入文本
    /// </summary>
    public class CustomTextInput_Horzontal : CustomTextInput
    {
        static CustomTextInput_Horzontal()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomTextInput_Horzontal), new FrameworkPropertyMetadata(typeof(CustomTextInput_Horzontal)));
        }
    }
}
