/*
 * Turns a work-area size state into a translated tooltip. Max and any unlisted state share one
 * message id, and Normal and Min share another, matching the glyph pairing in SizeStateToGlyph;
 * other values pass through unchanged.
 */
using DravoLio.Managers;
using NGettext.Wpf;
using System;
using System.Windows.Data;

namespace DravoLio.Views.Converters
{
    public class SizeStateToTooltips : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is WorkAreaSizeState) {
                WorkAreaSizeState state = (WorkAreaSizeState)value;
                switch (state) {
                    case WorkAreaSizeState.Max:
                        // The message id goes through Translation._, so the text shown depends on
                        // the translation catalog in use.
                        return Translation._("恢复");
                    case WorkAreaSizeState.Normal:
                        return Translation._("最大化");
                    case WorkAreaSizeState.Min:
                        return Translation._("最大化");
                    default:
                        return Translation._("恢复");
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
