/*
 * Adds nothing to CustomPathSelector except a default style key of its own, so a separate template
 * applies to the same title, path and command properties.
 */
using System.Windows;
using System.Windows.Controls;

namespace DravoLio.Views.CustomControl
{
    /// <summary>
    /// 水平路径选择
    /// </summary>
    public class CustomPathSelector_Horizontal : CustomPathSelector
    {
        static CustomPathSelector_Horizontal()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomPathSelector_Horizontal), new FrameworkPropertyMetadata(typeof(CustomPathSelector_Horizontal)));
        }
    }
}
