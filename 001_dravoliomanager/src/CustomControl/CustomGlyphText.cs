/*
 * A WPF control that shows a glyph next to a text label. It has six dependency properties: the
 * glyph string, its font family name, its size and brush, plus the text and the text size. None of
 * them is registered with metadata, so the string and Brush properties default to null and the two
 * sizes to 0.0 until they are set. The control draws nothing itself; its look comes from a
 * template in its default style.
 */
using System;

using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace dravolio_manager.CustomControl
{
    public class CustomGlyphText : Control
    {
      

        public string Glyph
        {
            get => (string)GetValue(GlyphProperty);
            set => SetValue(GlyphProperty, value);
        }
        public static DependencyProperty GlyphProperty = DependencyProperty.Register("Glyph", typeof(String), typeof(CustomGlyphText));


        public string GlyphFont
        {
            get => (string)GetValue(GlyphFontProperty);
            set => SetValue(GlyphFontProperty, value);
        }
        /// <summary>
        /// The font is held as a plain string rather than a FontFamily, so any conversion happens
        /// wherever the template binds it.
        /// </summary>
        public static DependencyProperty GlyphFontProperty = DependencyProperty.Register("GlyphFont", typeof(String), typeof(CustomGlyphText));

        public double GlyphFontSize
        {
            get => (double)GetValue(GlyphFontSizeProperty);
            set => SetValue(GlyphFontSizeProperty, value);
        }
        public static DependencyProperty GlyphFontSizeProperty = DependencyProperty.Register("GlyphFontSize", typeof(double), typeof(CustomGlyphText));

        public Brush GlyphForeground
        {
            get => (Brush)GetValue(GlyphForegroundProperty);
            set => SetValue(GlyphForegroundProperty, value);
        }
        public static DependencyProperty GlyphForegroundProperty = DependencyProperty.Register("GlyphForeground", typeof(Brush), typeof(CustomGlyphText));


        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
        public static DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(String), typeof(CustomGlyphText));

        public double TextFontSize
        {
            get => (double)GetValue(TextFontSizeProperty);
            set => SetValue(TextFontSizeProperty, value);
        }
        public static DependencyProperty TextFontSizeProperty = DependencyProperty.Register("TextFontSize", typeof(double), typeof(CustomGlyphText));

        /// <summary>
        /// Overriding DefaultStyleKey makes WPF look up the default style keyed by this type;
        /// without it the control would reuse the base Control style and render nothing.
        /// </summary>
        static CustomGlyphText()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomGlyphText),
            new FrameworkPropertyMetadata(typeof(CustomGlyphText)));
        }
    }
}
