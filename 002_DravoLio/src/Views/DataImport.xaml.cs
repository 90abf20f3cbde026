using System.Windows.Controls;

namespace DravoLio.Views
{
    /// <summary>
    /// Data import dialog of the project explorer: switches between the DravoLio data and the
    /// NONMEM data import pages; bound to the DataImportViewModel of the locator.
    /// </summary>
    public partial class DataImport : UserControl
    {
        public DataImport()
        {
            InitializeComponent();
        }
    }
}
