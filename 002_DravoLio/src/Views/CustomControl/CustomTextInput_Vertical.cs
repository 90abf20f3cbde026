/*
 * Adds nothing to CustomTextInput except its own default style key, so a separate template applies
 * to the same title, text and width properties.
 */
using System.Windows;
using System.Windows.Controls;

namespace DravoLio.Views.CustomControl
{
    /// <summary>
    /// 垂直输入文本
    /// </summary>
    public class CustomTextInput_Vertical : CustomTextInput
    {
        static CustomTextInput_Vertical()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomTextInput_Vertical), new FrameworkPropertyMetadata(typeof(CustomTextInput_Vertical)));
        }
    }
}
