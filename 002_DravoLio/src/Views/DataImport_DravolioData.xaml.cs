/*
 * Code-behind for a user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace DravoLio.Views
{
    /// <summary>
    /// DataImport_DravolioData.xaml 的交互逻辑
    /// </summary>
    public partial class DataImport_DravolioData : UserControl
    {
        public DataImport_DravolioData()
        {
            this.InitializeComponent();
        }
    }
}
