/*
 * Defines a lookless control that pairs a glyph with text. It holds the glyph string, font name,
 * size and brush, plus the text and its own size, as dependency properties for a template to
 * consume, and it has no command or input handling.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DravoLio.Views.CustomControl
{
    /// <summary>
    /// CustomGlyphText
    /// </summary>
    public class CustomGlyphText : System.Windows.Controls.Control
    {
        public static DependencyProperty GlyphProperty = DependencyProperty.Register(nameof(Glyph), typeof(string), typeof(CustomGlyphText));
        public static DependencyProperty GlyphFontProperty = DependencyProperty.Register(nameof(GlyphFont), typeof(string), typeof(CustomGlyphText));
        /// <summary>
        /// Neither font size is registered with metadata, so an unset size is 0 rather than the
        /// control's inherited FontSize.
        /// </summary>
        public static DependencyProperty GlyphFontSizeProperty = DependencyProperty.Register(nameof(GlyphFontSize), typeof(double), typeof(CustomGlyphText));
        public static DependencyProperty GlyphForegroundProperty = DependencyProperty.Register(nameof(GlyphForeground), typeof(Brush), typeof(CustomGlyphText));
        /// <summary>
        /// Text and TextFontSize are independent of the glyph settings, so changing GlyphFontSize
        /// leaves the text size unchanged.
        /// </summary>
        public static DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(CustomGlyphText));
        public static DependencyProperty TextFontSizeProperty = DependencyProperty.Register(nameof(TextFontSize), typeof(double), typeof(CustomGlyphText));

        static CustomGlyphText()
        {
            // Keys the default style to this type, so its template has to be provided under
            // CustomGlyphText.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomGlyphText), new FrameworkPropertyMetadata(typeof(CustomGlyphText)));
        }

        public string Glyph { get { return (string)GetValue(GlyphProperty); } set { SetValue(GlyphProperty, value); } }
        public string GlyphFont { get { return (string)GetValue(GlyphFontProperty); } set { SetValue(GlyphFontProperty, value); } }
        public double GlyphFontSize { get { return (double)GetValue(GlyphFontSizeProperty); } set { SetValue(GlyphFontSizeProperty, value); } }
        public Brush GlyphForeground { get { return (Brush)GetValue(GlyphForegroundProperty); } set { SetValue(GlyphForegroundProperty, value); } }
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public double TextFontSize { get { return (double)GetValue(TextFontSizeProperty); } set { SetValue(TextFontSizeProperty, value); } }
    }
}
