/*
 * Extends the captioned image button with an object-typed DropDownContent, so XAML may supply any
 * element or data for the drop-down. It keys its default style to this type, which selects a
 * split-button template.
 */
using System.Windows;
using System.Windows.Controls;

namespace DravoLio.Views.CustomControl
{
    /// <summary>
    /// CustomImgeSplitButton
    /// </summary>
    public class CustomImgeSplitButton : CustomImgeButtonWithText
    {
        public static DependencyProperty DropDownContentProperty = DependencyProperty.Register(nameof(DropDownContent), typeof(object), typeof(CustomImgeSplitButton));

        static CustomImgeSplitButton()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomImgeSplitButton), new FrameworkPropertyMetadata(typeof(CustomImgeSplitButton)));
        }

        public object DropDownContent { get { return GetValue(DropDownContentProperty); } set { SetValue(DropDownContentProperty, value); } }
    }
}
