/*
 * Links the control to its view model. The constructor hands CustomCsvGridView to the view model
 * created as DataContext by the XAML, and marks the document Fixed_UnSaved whenever the grid's
 * data view changes.
 */
using System.Windows;
using System.Windows.Controls;
using DravoLio.ViewModels;

namespace DravoLio.Views
{
    /// <summary>
    /// SpreadsheetCustomCsvDataDocument.xaml 的交互逻辑
    /// </summary>
    public partial class SpreadsheetCustomCsvDataDocument : UserControl
    {
        public SpreadsheetCustomCsvDataDocument()
        {
            {
                InitializeComponent();

                // This relies on InitializeComponent having set DataContext to a
                // SpreadsheetCustomCsvDataDocumentViewModel; the cast and the next line run before
                // any later DataContext change.
                SpreadsheetCustomCsvDataDocumentViewModel vm = (SpreadsheetCustomCsvDataDocumentViewModel)this.DataContext;
                vm.CustomCsvGridView = CustomCsvGridView;
                vm.CustomCsvGridView.DataViewChanged += (sender, rute) =>
                {
                    if (vm != null)
                    {
                        vm.DocumentState = DocumentViewModelBase.DocumentPaneState.Fixed_UnSaved;
                    }
                };

            } 
        }
    }
}
