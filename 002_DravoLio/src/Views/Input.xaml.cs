/*
 * Code-behind for a docking view. When the active pane changes, it marks the document the user
 * left as saved by setting its view model's DocumentState to Fixed_Saved.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.Docking;
using DravoLio.Managers;
using DravoLio.ViewModels;

namespace DravoLio.Views
{
    /// <summary>
    /// Input.xaml 的交互逻辑
    /// </summary>
    public partial class Input : UserControl
    {
        public Input()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Project Explorer File active status.
        /// </summary>
        private void InputDocking_ActivePaneChanged(object sender, ActivePangeChangedEventArgs e)
        {
            // Skips a missing previous pane or one without content; the content is cast to
            // UserControl to reach its view model.
            if (e.OldPane != null && e.OldPane.Content != null)
            {
                var viewModel = ((UserControl)e.OldPane.Content).DataContext;
                // Panes whose view model is not a DocumentViewModelBase are left untouched.
                if (viewModel is DocumentViewModelBase)
                {
                    ((DocumentViewModelBase)viewModel).DocumentState = DocumentViewModelBase.DocumentPaneState.Fixed_Saved;
                }
            }
        }
    }
}
