/*
 * Picks the header template for a document pane from its state. Unfixed panes, saved or not, use
 * ItalicDataTemplate, while fixed panes and any value that is not a pane state use
 * NormalDataTemplate.
 */
using DravoLio.ViewModels;
using System;
using System.Windows;
using System.Windows.Data;

namespace DravoLio.Views.Converters
{
    public class PaneHeaderTemplateConverter : IValueConverter
    {
        /// <summary>
        /// Both templates are supplied by whoever creates the converter; if one is left unset,
        /// Convert returns null for the states that select it.
        /// </summary>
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
                // Starts from the normal template, so a pane-state value outside the four listed
                // cases also falls back to it.
                DataTemplate selectedTemplate = this.NormalDataTemplate;
                switch (paneState) {
                    case DocumentViewModelBase.DocumentPaneState.Fixed_Saved:
                        selectedTemplate = this.NormalDataTemplate;
                        break;
                    case DocumentViewModelBase.DocumentPaneState.Fixed_UnSaved:
                        selectedTemplate = this.NormalDataTemplate;
                        break;
                    case DocumentViewModelBase.DocumentPaneState.Unfixed_Saved:
                        selectedTemplate = this.ItalicDataTemplate;
                        break;
                    case DocumentViewModelBase.DocumentPaneState.Unfixed_Unsaved:
                        selectedTemplate = this.ItalicDataTemplate;
                        break;
                }
                return selectedTemplate;
            }
            return this.NormalDataTemplate;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}
