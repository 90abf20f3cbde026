/*
 * Code-behind for a user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace DravoLio.Views
{
    /// <summary>
    /// DataImport_NmData.xaml 的交互逻辑
    /// </summary>
    public partial class DataImport_NmData : UserControl
    {
        public DataImport_NmData()
        {
            this.InitializeComponent();
        }
    }
}
