/*
 * Defines two lookless WPF controls whose look comes entirely from a default style: a glyph button
 * and a subclass that adds a caption. Each value sits in a registered dependency property with a
 * plain CLR wrapper, so XAML can bind or style it. No code here draws, handles input or runs a
 * command. Each class's static constructor points the default style key at its own type, so the
 * subclass gets its own template rather than the base one.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DravoLio.Views.CustomControl
{
    /// <summary>
    /// Custom buton 
    /// </summary>
    public class CustomGlyphButton : System.Windows.Controls.Control
    {
        /// <summary>
        /// None of these registrations supply metadata, so unset values fall back to the type
        /// default: null for the strings and the brush, 0 for GlyphFontSize and a zero Thickness
        /// for the border.
        /// </summary>
        public static DependencyProperty GlyphProperty = DependencyProperty.Register(nameof(Glyph), typeof(string), typeof(CustomGlyphButton));
        public static DependencyProperty GlyphFontProperty = DependencyProperty.Register(nameof(GlyphFont), typeof(string), typeof(CustomGlyphButton));
        public static DependencyProperty GlyphFontSizeProperty = DependencyProperty.Register(nameof(GlyphFontSize), typeof(double), typeof(CustomGlyphButton));
        public static DependencyProperty GlyphForegroundProperty = DependencyProperty.Register(nameof(GlyphForeground), typeof(Brush), typeof(CustomGlyphButton));
        public static DependencyProperty GlyphBorderThicknessProperty = DependencyProperty.Register(nameof(GlyphBorderThickness), typeof(Thickness), typeof(CustomGlyphButton));

        /// <summary>
        /// The command, its parameter and its target are only stored. Nothing in this class
        /// executes the command or checks CanExecute, so the template decides when it runs.
        /// </summary>
        public static DependencyProperty ClickCommandProperty = DependencyProperty.Register(nameof(ClickCommand), typeof(ICommand), typeof(CustomGlyphButton));
        public static DependencyProperty ClickCommandParameterProperty = DependencyProperty.Register(nameof(ClickCommandParameter), typeof(object), typeof(CustomGlyphButton));
        public static DependencyProperty ClickCommandTargetProperty = DependencyProperty.Register(nameof(ClickCommandTarget), typeof(object), typeof(CustomGlyphButton));
        /// <summary>
        /// Named Tooltip, which differs in case from the inherited ToolTip, so it is a separate
        /// string property and setting it does not set the framework tooltip.
        /// </summary>
        public static DependencyProperty TooltipProperty = DependencyProperty.Register(nameof(Tooltip), typeof(string), typeof(CustomGlyphButton));

        static CustomGlyphButton()
        {
            // Redirects default style lookup to a style keyed by CustomGlyphButton; without it the
            // control would keep the base Control's style key.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomGlyphButton), new FrameworkPropertyMetadata(typeof(CustomGlyphButton)));
        }

        public string Glyph { get { return (string)GetValue(GlyphProperty); } set { SetValue(GlyphProperty, value); } }
        public string GlyphFont { get { return (string)GetValue(GlyphFontProperty); } set { SetValue(GlyphFontProperty, value); } }
        public double GlyphFontSize { get { return (double)GetValue(GlyphFontSizeProperty); } set { SetValue(GlyphFontSizeProperty, value); } }
        public Brush GlyphForeground { get { return (Brush)GetValue(GlyphForegroundProperty); } set { SetValue(GlyphForegroundProperty, value); } }
        public Thickness GlyphBorderThickness { get { return (Thickness)GetValue(GlyphBorderThicknessProperty); } set { SetValue(GlyphBorderThicknessProperty, value); } }

        public ICommand ClickCommand { get { return (ICommand)GetValue(ClickCommandProperty); } set { SetValue(ClickCommandProperty, value); } }
        public object ClickCommandParameter { get { return GetValue(ClickCommandParameterProperty); } set { SetValue(ClickCommandParameterProperty, value); } }
        public object ClickCommandTarget { get { return GetValue(ClickCommandTargetProperty); } set { SetValue(ClickCommandTargetProperty, value); } }
        public string Tooltip { get { return (string)GetValue(TooltipProperty); } set { SetValue(TooltipProperty, value); } }
    }

    /// <summary>
    /// CustomGlyphButtonWithText
    /// </summary>
    public class CustomGlyphButtonWithText : CustomGlyphButton
    {
        /// <summary>
        /// Registered with this subclass as owner, so Text exists only on CustomGlyphButtonWithText
        /// and its descendants, not on the plain glyph button.
        /// </summary>
        public static DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(CustomGlyphButtonWithText));

        static CustomGlyphButtonWithText()
        {
            // A separate key lets the captioned button carry its own template while still
            // inheriting every glyph and command property from the base.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomGlyphButtonWithText), new FrameworkPropertyMetadata(typeof(CustomGlyphButtonWithText)));
        }

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
    }
}
