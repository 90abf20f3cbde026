/*
 * Code-behind that passes the start-value and dose spreadsheet controls to the view model set as
 * DataContext.
 */
using System.Windows.Controls;
using DravoLio.ViewModels;

namespace DravoLio.Views
{
    /// <summary>
    /// ModulePkDataImport.xaml 的交互逻辑
    /// </summary>
    public partial class ModulePkDataImport : UserControl
    {
        public ModulePkDataImport()
        {
            InitializeComponent();
            // The cast throws if the XAML sets a DataContext of another type.
            var viewModel = (ModulePkDataImportViewModel) DataContext;
            viewModel.CsvSpreadsheet = StartValueCscSpreadsheet;
            viewModel.DoseSpreadsheet = DoseCsvSpreadsheet;
        }
    }
}
