using System.Windows.Controls;

namespace DravoLio.Views
{
    /// <summary>
    /// New NONMEM code file from a code template, opened by HeaderViewModel and
    /// ProjectExplorerViewModel; bound to the CodeTemplateImportViewModel of the locator.
    /// </summary>
    public partial class CodeTemplateImport : UserControl
    {
        public CodeTemplateImport()
        {
            InitializeComponent();
        }
    }
}
