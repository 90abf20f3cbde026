/*
 * Turns a document pane state into a boolean. The result is false only for the two saved states,
 * Fixed_Saved and Unfixed_Saved, and true for every other state.
 */
using DravoLio.ViewModels;
using System;
using System.Globalization;
using System.Windows.Data;

namespace DravoLio.Utilities.Converts
{
    public class DocumentSavedStateToFalseConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DocumentViewModelBase.DocumentPaneState)
            {
                var state = (DocumentViewModelBase.DocumentPaneState)value;
                if (state == DocumentViewModelBase.DocumentPaneState.Fixed_Saved ||
                    state == DocumentViewModelBase.DocumentPaneState.Unfixed_Saved)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            // Any value that is not a pane state, including null, also gives true. ConvertBack
            // throws, so the binding must be one-way.
            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
