/*
 * Adds no members to CustomNumericUpDown. It only re-keys the default style to this type, so a
 * separate template applies while base behavior stays intact.
 */
using System.Windows;
using System.Windows.Controls;

namespace DravoLio.Views.CustomControl
{
    /// <summary>
    /// 垂直自定义数字增减
    /// </summary>
    public class CustomNumericUpDown_Vertical : CustomNumericUpDown
    {
        static CustomNumericUpDown_Vertical()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomNumericUpDown_Vertical), new FrameworkPropertyMetadata(typeof(CustomNumericUpDown_Vertical)));
        }
    }
}
