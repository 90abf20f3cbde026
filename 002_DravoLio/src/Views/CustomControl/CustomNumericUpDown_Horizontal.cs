/*
 * Adds no members to CustomNumericUpDown. Its only effect is to key the default style to this
 * type, so a separate template applies while all base behavior is kept.
 */
using System.Windows;
using System.Windows.Controls;

namespace DravoLio.Views.CustomControl
{
    /// <summary>
    /// 水平自定义数字增减
    /// </summary>
    public class CustomNumericUpDown_Horizontal : CustomNumericUpDown
    {
        static CustomNumericUpDown_Horizontal()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomNumericUpDown_Horizontal), new FrameworkPropertyMetadata(typeof(CustomNumericUpDown_Horizontal)));
        }
    }
}
