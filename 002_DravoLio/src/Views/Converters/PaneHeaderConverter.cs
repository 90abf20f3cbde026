using DravoLio.Utilities.Commons;
using DravoLio.ViewModels;
using System;
using System.Windows.Data;

namespace DravoLio.Views.Converters
{
    /// <summary>
    /// Builds a document tab's header from its pane state: the header text, followed by
    /// DocumentConstants.UNSAVED_TEXT while the document is unsaved. The parameter is either the
    /// document's view model, whose current Header is read, or the header text itself.
    /// </summary>
    public class PaneHeaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string header = parameter is DocumentViewModelBase viewModel ? viewModel.Header : parameter as string;
            if (value is DocumentViewModelBase.DocumentPaneState paneState
                && (paneState == DocumentViewModelBase.DocumentPaneState.Unfixed_Unsaved || paneState == DocumentViewModelBase.DocumentPaneState.Fixed_UnSaved))
            {
                return header + DocumentConstants.UNSAVED_TEXT;
            }
            return header;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
