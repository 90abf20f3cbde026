using System.Windows;
using System.Windows.Controls;

using Telerik.Windows.Controls.FileDialogs;
using Microsoft.WindowsAPICodePack.Dialogs;
using DravoLio.ViewModels;
using GalaSoft.MvvmLight.Messaging;

namespace DravoLio.Views
{
    /// <summary>
    /// A custom WPF UserControl. 
    /// </summary>
    public partial class Explorer : System.Windows.Controls.UserControl
    {
        public Explorer()
        {
            this.InitializeComponent();

            // Each name in the filter string is followed by
            // its patterns.
            explorerControl.Filter = "All Files|*.*|Model|*.ctl;*.mod;*.csv;*.masproj|Result|*.lst;*.xml;*.masproj";

            // Sends the control to whoever listens for "ExplorerInit", so listeners must register
            // before any Explorer is built.
            Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage<ExplorerControl>(this, explorerControl, "ExplorerInit"));
        }
    }
}
