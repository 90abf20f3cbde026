/*
 * Loads the split-import view's XAML layout; this view has no code-behind logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace DravoLio.Views
{
    /// <summary>
    /// ModuleImportDocument_Split.xaml の相互作用ロジック
    /// </summary>
    public partial class ModuleImportDocument_Split : UserControl
    {
        public ModuleImportDocument_Split()
        {
            InitializeComponent();
        }
    }
}
