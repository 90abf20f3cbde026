/*
 * Code-behind for a terminal view. Once built, it broadcasts its dock panel in a TerminalInit
 * message, then runs the AddTerminal click command with the toolbar as its parameter.
 */
using System.Windows.Controls;
using Telerik.Windows.Controls.Docking;
using GalaSoft.MvvmLight.Messaging;

namespace DravoLio.Views
{
    /// <summary>
    /// Terminal.xaml 的交互逻辑
    /// </summary>
    public partial class Terminal : UserControl
    {
        public Terminal()
        {
            InitializeComponent();

            Messenger.Default.Send(new NotificationMessage<DockPanel>(this,terminalDockPanel, "TerminalInit"));

            (AddTerminal.FindName("ClickCommand")as Telerik.Windows.Controls.EventBinding).Command.Execute(ToolBar);
        }
    }
}
