/*
 * Hosts a graph list for one workflow. It builds and initializes its own view model and replaces
 * the list's items whenever an "UpdateLayout" message carrying a new image collection arrives.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using DravoLio.ViewModels;
using DravoLio.Views.Pojo;
using DravoLio.Views.Pojo.ProjectExplorer;
using DravoLio.Managers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.TreeView;

namespace DravoLio.Views
{
    /// <summary>
    /// Interaction logic for GraphBuilder.xaml
    /// </summary>
    public partial class GraphBuilder : System.Windows.Controls.UserControl
    {
        public GraphBuilder(ExtWorkflowPojo extWorkflow)
        {
            this.InitializeComponent();

            // InitSession runs before the view model becomes the DataContext, since it replaces
            // GraphItems without a change notification.
            GraphBuilderViewModel viewModel = new GraphBuilderViewModel(extWorkflow);
            // Both the constructor and InitSession receive the same workflow object.
            viewModel.InitSession(extWorkflow);
            this.DataContext = viewModel;

            // Registers this view for every message of this exact generic type; the notification
            // text is checked in the handler.
            Messenger.Default.Register<NotificationMessage<ObservableCollection<GraphImageItemPojo>>>(this, NotificationMessageReceived);
        }

        private void NotificationMessageReceived(NotificationMessage<ObservableCollection<GraphImageItemPojo>> msg)
        {
            // Messages of the same type with any other notification text are ignored.
            if (msg.Notification == "UpdateLayout")
            {
                // Sets ItemsSource directly instead of through a binding, clears the old
                // selection, and forces a layout pass right away.
                this.graphListBox.ItemsSource = msg.Content;
                this.graphListBox.SelectedItem = null;
                this.graphListBox.UpdateLayout();
            }
        }
    }
}
