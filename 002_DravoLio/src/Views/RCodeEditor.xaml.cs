using System.Windows.Controls;

namespace DravoLio.Views
{
    /// <summary>
    /// R code editor page (browser-hosted editor) bound to an RCodeEditorViewModel that its
    /// XAML creates; the view models reach the browser as editorWebBrowser.
    /// </summary>
    public partial class RCodeEditor : UserControl
    {
        public RCodeEditor()
        {
            InitializeComponent();
        }
    }
}
