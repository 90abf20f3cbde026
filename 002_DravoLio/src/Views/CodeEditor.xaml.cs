using System.Windows.Controls;

namespace DravoLio.Views
{
    /// <summary>
    /// NONMEM code editor page (browser-hosted editor) bound to a CodeEditorViewModel that
    /// its XAML creates; the view models reach the browser as editorWebBrowser.
    /// </summary>
    public partial class CodeEditor : UserControl
    {
        public CodeEditor()
        {
            InitializeComponent();
        }
    }
}
