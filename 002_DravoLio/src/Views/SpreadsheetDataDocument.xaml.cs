/*
 * Passes the view's spreadsheet control to its view model, so the view model can work on the
 * spreadsheet directly.
 */
using DravoLio.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace DravoLio.Views
{
    /// <summary>
    /// SpreadsheetDataDocument.xaml の相互作用ロジック
    /// </summary>
    public partial class SpreadsheetDataDocument : UserControl
    {
        public SpreadsheetDataDocument()
        {
            InitializeComponent();
            // The DataContext must already be this view model type after InitializeComponent.
            SpreadsheetDataDocumentViewModel viewModel = (SpreadsheetDataDocumentViewModel)this.DataContext;
            viewModel.Spreadsheet = this.csvDataSpreadsheet;
        }
    }
}
