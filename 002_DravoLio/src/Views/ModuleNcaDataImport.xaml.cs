/*
 * Code-behind that hands two spreadsheet controls to the view model set as DataContext, then asks
 * it to set up slope data validation.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using DravoLio.ViewModels;

namespace DravoLio.Views
{
    /// <summary>
    /// ModuleNcaDataImport.xaml 的交互逻辑
    /// </summary>
    public partial class ModuleNcaDataImport : UserControl
    {
        public ModuleNcaDataImport()
        {
            InitializeComponent();
            // Relies on the XAML setting this view model type as DataContext; a different type
            // throws InvalidCastException.
            var viewModel = (ModuleNcaDataImportViewModel) DataContext;
            viewModel.DoseSpreadsheet = DoseCsvSpreadsheet;
            viewModel.SlopeSpreadsheet = SlopeCsvSpreadsheet;
            viewModel.SetSlopeCsvDataValidation();
        }
    }
}
