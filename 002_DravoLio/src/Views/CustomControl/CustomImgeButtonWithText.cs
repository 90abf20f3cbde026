/*
 * Adds a Text caption, owned by this subclass, to the image button. It switches the default style
 * key to this type, so the captioned variant gets its own template while keeping the image and
 * command properties.
 */
using System.Windows;
using System.Windows.Controls;

namespace DravoLio.Views.CustomControl
{
    /// <summary>
    /// CustomImgeButtonWithText
    /// </summary>
    public class CustomImgeButtonWithText : CustomImgeButton
    {
        public static DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(CustomImgeButtonWithText));

        static CustomImgeButtonWithText()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomImgeButtonWithText), new FrameworkPropertyMetadata(typeof(CustomImgeButtonWithText)));
        }

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
    }
}
