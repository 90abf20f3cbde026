using DravoLio.ViewModels;
using System;
using System.Windows;
using System.Windows.Data;

namespace DravoLio.Views.Converters
{
    /// <summary>
    /// Chooses the tab header template. Unfixed panes use the italic template whatever their save
    /// state. Fixed panes and any other value use the normal template.
    /// </summary>
    public class PaneHeaderTemplateConverter : IValueConverter
    {
        public DataTemplate NormalDataTemplate
        {
            get;
            set;
        }
        public DataTemplate ItalicDataTemplate
        {
            get;
            set;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is DocumentViewModelBase.DocumentPaneState) {
                DocumentViewModelBase.DocumentPaneState paneState = (DocumentViewModelBase.DocumentPaneState)value;
                // Any state not listed falls through to the normal template.
                DataTemplate isDefaultDataTemplate = this.NormalDataTemplate;
                switch (paneState) {
                    case DocumentViewModelBase.DocumentPaneState.Fixed_Saved:
                        isDefaultDataTemplate = this.NormalDataTemplate;
                        break;
                    case DocumentViewModelBase.DocumentPaneState.Fixed_UnSaved:
                        isDefaultDataTemplate = this.NormalDataTemplate;
                        break;
                    case DocumentViewModelBase.DocumentPaneState.Unfixed_Saved:
                        isDefaultDataTemplate = this.ItalicDataTemplate;
                        break;
                    case DocumentViewModelBase.DocumentPaneState.Unfixed_Unsaved:
                        isDefaultDataTemplate = this.ItalicDataTemplate;
                        break;
                }
                return isDefaultDataTemplate;
            }
            return this.NormalDataTemplate;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}
