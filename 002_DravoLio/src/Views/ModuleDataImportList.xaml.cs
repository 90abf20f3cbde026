/*
 * Code-behind for a user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace DravoLio.Views
{
    /// <summary>
    /// ModuleDataImportList.xaml 的交互逻辑
    /// </summary>
    public partial class ModuleDataImportList : UserControl
    {
        public ModuleDataImportList()
        {
            this.InitializeComponent();
        }
    }
}
