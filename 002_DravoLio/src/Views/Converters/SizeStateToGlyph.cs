/*
 * Turns a work-area size state into a glyph character. Max and any unlisted state give U+E138,
 * Normal and Min give U+E137, and a value that is not a size state passes through unchanged.
 */
using DravoLio.Managers;
using System;
using System.Windows.Data;

namespace DravoLio.Views.Converters
{
    public class SizeStateToGlyph : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is WorkAreaSizeState) {
                WorkAreaSizeState state = (WorkAreaSizeState)value;
                switch (state) {
                    case WorkAreaSizeState.Max:
                        // Parsing the hex text with HexNumber gives 0xE138, and the cast returns a
                        // char rather than a string.
                        return (char)int.Parse( "e138", System.Globalization.NumberStyles.HexNumber);
                    case WorkAreaSizeState.Normal:
                        return (char)int.Parse("e137", System.Globalization.NumberStyles.HexNumber);
                    case WorkAreaSizeState.Min:
                        return (char)int.Parse("e137", System.Globalization.NumberStyles.HexNumber);
                    default:
                        return (char)int.Parse("e138", System.Globalization.NumberStyles.HexNumber);
                }
            }
            return value;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

    }
}
