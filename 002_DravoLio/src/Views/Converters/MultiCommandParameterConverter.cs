/*
 * Chooses between an active and a normal value by a boolean, then turns the chosen one into the
 * type needed for the glyph property named by the converter parameter. values[0] is the flag,
 * values[1] the active value and values[2] the normal value. The parameter selects a glyph
 * character, font, font size, foreground brush, border thickness, border background or enabled
 * state. Any other parameter returns null.
 */
using DravoLio.Managers;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using static Telerik.Windows.Controls.VisualStudio2013Palette;

namespace DravoLio.Views.Converters
{
    class MultiCommandParameterConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // values[0] must be a boolean and parameter must not be null; otherwise the cast or
            // ToString throws.
            bool isActive = (bool)values[0];
            object commandActive = values[1];
            object commandNormal = values[2];
            string paramaterStr = parameter.ToString();

            if (paramaterStr.Equals("Glyph")) {
                if (isActive) {
                    // Prefixing "&#" and taking Substring(3, 4) means the value must be a string
                    // like "xe138" or "&#xe138;" minus its own prefix. Four hex digits must start
                    // at offset 1 of the raw value, or Parse throws.
                    char glyph = (char)int.Parse(("&#" + commandActive.ToString()).Substring(3, 4), System.Globalization.NumberStyles.HexNumber);
                    return glyph.ToString();
                } else {
                    char glyph = (char)int.Parse(("&#" + commandNormal.ToString()).Substring(3, 4), System.Globalization.NumberStyles.HexNumber);
                    return glyph.ToString();
                }

            } else if (paramaterStr.Equals("GlyphFont")) {
                if (isActive) {
                    // Font values are returned as given, without conversion.
                    return commandActive;
                } else {
                    return commandNormal;
                }

            } else if (paramaterStr.Equals("GlyphFontSize")) {
                if (isActive) {
                    return System.Convert.ToDouble(commandActive);
                } else {
                    return System.Convert.ToDouble(commandNormal);
                }

            } else if (paramaterStr.Equals("GlyphFontForeground")) {
                if (isActive) {
                    Brush glyphFontFroeground = null;
                    // The active foreground compares the value to the string "MarkerColor"; any
                    // other non-null value gives the palette's default foreground.
                    if (commandActive.Equals("MarkerColor")) {
                        glyphFontFroeground = new SolidColorBrush(Palette.MarkerColor);
                    } else {
                        glyphFontFroeground = new SolidColorBrush(Palette.DefaultForegroundColor);
                    }
                    return glyphFontFroeground;
                } else {
                    Brush glyphFontFroeground = null;
                    if (commandNormal.Equals("Blue")) {

                        if (EnvironmentManager.DravolioEnvironment.CurrrentTheme == Theme.Dark) {
                            glyphFontFroeground = new SolidColorBrush(Color.FromArgb(255, 122, 193, 255));
                        } else {
                            glyphFontFroeground = new SolidColorBrush(Color.FromArgb(255, 0, 80, 152));
                        }
                    }
                    if (commandNormal.Equals("Green")) {

                        if (EnvironmentManager.DravolioEnvironment.CurrrentTheme == Theme.Dark) {
                            glyphFontFroeground = new SolidColorBrush(Color.FromArgb(255, 141, 210, 138));
                        } else {
                            glyphFontFroeground = new SolidColorBrush(Color.FromArgb(255, 0, 128, 0));
                        }
                    }
                    if (commandNormal.Equals("TODO")) {
                        glyphFontFroeground = new SolidColorBrush(Palette.DefaultForegroundColor);
                    }
                    return glyphFontFroeground;
                }

            } else if (paramaterStr.Equals("GlyphBorderThickness")) {
                if (isActive) {
                    // ToInt32 rounds a double to the nearest integer with ties to even, so 2.5
                    // gives 2; the result is used on all four sides.
                    int thickness = System.Convert.ToInt32(commandActive);
                    return new Thickness((double)thickness, (double)thickness, (double)thickness, (double)thickness);
                } else {
                    int thickness = System.Convert.ToInt32(commandNormal);
                    return new Thickness((double)thickness, (double)thickness, (double)thickness, (double)thickness);
                }

            } else if (paramaterStr.Equals("GlyphBorderBackground")) {
                if (isActive) {
                    return new SolidColorBrush(Palette.ReadOnlyBackgroundColor);
                } else {
                    // The inactive background is fully transparent, with alpha 0.
                    return new SolidColorBrush(Color.FromArgb(0x00, 0x00, 0x00, 0x00));
                }
            } else if (paramaterStr.Equals("GlyphEnabled")) {
                if (isActive) {
                    // ToBoolean accepts a bool or a "True"/"False" string.
                    return System.Convert.ToBoolean(commandActive);
                } else {
                    return System.Convert.ToBoolean(commandNormal);
                }
            }
            return null;

        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
