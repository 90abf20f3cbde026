/*
 * Passes the view's web browser control to the view model set as its DataContext in XAML.
 */
using System.Windows.Controls;
using DravoLio.ViewModels;

namespace DravoLio.Views
{
    /// <summary>
    /// NONMEMDocument.xaml の相互作用ロジック
    /// </summary>
    public partial class NONMEMDocument : UserControl
    {
        public NONMEMDocument()
        {
            InitializeComponent();
            // The cast requires that DataContext already holds this view model type.
            var viewModel = (NONMEMDocumentViewModel)DataContext;
            viewModel.Browser = nonmemWebBrowser;
        }
    }
}
