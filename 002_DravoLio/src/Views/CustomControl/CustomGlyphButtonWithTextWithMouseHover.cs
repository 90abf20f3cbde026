/*
 * A glyph button variant with a text caption and a second set of glyph settings for the mouse-over
 * state. It adds only dependency properties and a default style key. Nothing in the class reads
 * these properties, so their effect rests on the style keyed to this type.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace DravoLio.Views.CustomControl
{
    public class CustomGlyphButtonWithTextWithMouseHover : CustomGlyphButton
    {
        /// <summary>
        /// Registered on this type, so it is a separate property from any Text the base glyph
        /// button declares.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(CustomGlyphButtonWithTextWithMouseHover));
        public static readonly DependencyProperty MouseOverGlyphProperty = DependencyProperty.Register("MouseOverGlyph", typeof(string), typeof(CustomGlyphButtonWithTextWithMouseHover));
        public static readonly DependencyProperty MouseOverGlyphFontProperty = DependencyProperty.Register("MouseOverGlyphFont", typeof(string), typeof(CustomGlyphButtonWithTextWithMouseHover));
        /// <summary>
        /// Without metadata this defaults to 0.0, a zero font size, until the style or a caller
        /// sets it.
        /// </summary>
        public static readonly DependencyProperty MouseOverGlyphFontSizeProperty = DependencyProperty.Register("MouseOverGlyphFontSize", typeof(double), typeof(CustomGlyphButtonWithTextWithMouseHover));
        /// <summary>
        /// The brush properties start as null until set.
        /// </summary>
        public static readonly DependencyProperty MouseOverGlyphForegroundProperty = DependencyProperty.Register("MouseOverGlyphForeground", typeof(Brush), typeof(CustomGlyphButtonWithTextWithMouseHover));
        /// <summary>
        /// Defaults to Visibility.Visible, the enum's zero value, since no default is registered.
        /// </summary>
        public static readonly DependencyProperty MouseOverVisibilityProperty = DependencyProperty.Register("MouseOverVisibility", typeof(Visibility), typeof(CustomGlyphButtonWithTextWithMouseHover));
        public static readonly DependencyProperty MouseOverGlyphBackgroundProperty = DependencyProperty.Register("MouseOverGlyphBackground", typeof(Brush), typeof(CustomGlyphButtonWithTextWithMouseHover));
        /// <summary>
        /// Defaults to false because no metadata is given.
        /// </summary>
        public static readonly DependencyProperty MouseOverGlyphEnabledProperty = DependencyProperty.Register("MouseOverGlyphEnabled", typeof(bool), typeof(CustomGlyphButtonWithTextWithMouseHover));

        static CustomGlyphButtonWithTextWithMouseHover()
        {
            // Registers this type as its own default style key, so WPF looks up a style written
            // for CustomGlyphButtonWithTextWithMouseHover.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomGlyphButtonWithTextWithMouseHover), new FrameworkPropertyMetadata(typeof(CustomGlyphButtonWithTextWithMouseHover)));
        }

        /// <summary>
        /// The new modifier hides the inherited Text member. Code holding the control as the base
        /// type reaches the base member, while code typed as this class reaches this one.
        /// </summary>
        public new string Text
        {
            get { return (string)this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        public string MouseOverGlyph
        {
            get { return (string)this.GetValue(MouseOverGlyphProperty); }
            set { this.SetValue(MouseOverGlyphProperty, value); }
        }

        public string MouseOverGlyphFont
        {
            get { return (string)this.GetValue(MouseOverGlyphFontProperty); }
            set { this.SetValue(MouseOverGlyphFontProperty, value); }
        }

        public double MouseOverGlyphFontSize
        {
            get { return (double)this.GetValue(MouseOverGlyphFontSizeProperty); }
            set { this.SetValue(MouseOverGlyphFontSizeProperty, value); }
        }

        public Brush MouseOverGlyphForeground
        {
            get { return (Brush)this.GetValue(MouseOverGlyphForegroundProperty); }
            set { this.SetValue(MouseOverGlyphForegroundProperty, value); }
        }

        public Visibility MouseOverVisibility
        {
            get { return (Visibility)this.GetValue(MouseOverVisibilityProperty); }
            set { this.SetValue(MouseOverVisibilityProperty, value); }
        }

        public Brush MouseOverGlyphBackground
        {
            get { return (Brush)this.GetValue(MouseOverGlyphBackgroundProperty); }
            set { this.SetValue(MouseOverGlyphBackgroundProperty, value); }
        }

        public bool MouseOverGlyphEnabled
        {
            get { return (bool)this.GetValue(MouseOverGlyphEnabledProperty); }
            set { this.SetValue(MouseOverGlyphEnabledProperty, value); }
        }
    }
}
