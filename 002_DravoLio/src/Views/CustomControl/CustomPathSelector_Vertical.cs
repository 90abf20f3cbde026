/*
 * Adds nothing to CustomPathSelector except its own default style key, so a separate template
 * applies to the same title, path and command properties.
 */
using System.Windows;
using System.Windows.Controls;

namespace DravoLio.Views.CustomControl
{
    /// <summary>
    /// 垂直路径选择
    /// </summary>
    public class CustomPathSelector_Vertical : CustomPathSelector
    {
        static CustomPathSelector_Vertical()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomPathSelector_Vertical), new FrameworkPropertyMetadata(typeof(CustomPathSelector_Vertical)));
        }
    }
}
