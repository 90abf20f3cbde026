/*
 * Code-behind for a user control that, when loaded, sends its pane group through the MVVM Light
 * messenger so a listener can set it up.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using DravoLio.Models;
using Telerik.Windows.Controls;

namespace DravoLio.Views
{
    /// <summary>
    /// ModuleImport.xaml 的交互逻辑
    /// </summary>
    public partial class ModuleImport : UserControl
    {
        public ModuleImport()
        {
            InitializeComponent();
            Loaded += ModuleImport_Loaded;
        }

        private void ModuleImport_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs each time Loaded fires; WPF can raise Loaded again if the control re-enters the
            // visual tree.
            Messenger.Default.Send(new NotificationMessage<RadPaneGroup>(this, PaneGroup, "ModuleImportInit"));
        }
    }
}
