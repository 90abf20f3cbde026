/*
 * Only loads its markup; the constructor adds nothing beyond InitializeComponent.
 */
using DravoLio.ViewModels;
using System.Windows.Controls;

namespace DravoLio.Views
{
    /// <summary>
    /// ModuleImportDocument_BQL.xaml 的交互逻辑
    /// </summary>
    public partial class ModuleImportDocument_BQL : UserControl
    {
        public ModuleImportDocument_BQL()
        {
            InitializeComponent();
        }
    }
}
