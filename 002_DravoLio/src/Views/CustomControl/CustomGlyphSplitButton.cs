/*
 * Extends the captioned glyph button with a DropDownContent value typed as object, so XAML can
 * supply either an element tree or data, and keys the default style to this type so its template
 * can differ from the captioned button's.
 */
using System.Windows;
using System.Windows.Controls;

namespace DravoLio.Views.CustomControl
{
    /// <summary>
    /// CustomGlyphSplitButton
    /// </summary>
    public class CustomGlyphSplitButton : CustomGlyphButtonWithText
    {
        public static DependencyProperty DropDownContentProperty = DependencyProperty.Register(nameof(DropDownContent), typeof(object), typeof(CustomGlyphSplitButton));

        static CustomGlyphSplitButton()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomGlyphSplitButton), new FrameworkPropertyMetadata(typeof(CustomGlyphSplitButton)));
        }

        public object DropDownContent { get { return GetValue(DropDownContentProperty); } set { SetValue(DropDownContentProperty, value); } }
    }
}
