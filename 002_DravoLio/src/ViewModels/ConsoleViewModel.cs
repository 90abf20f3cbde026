/*
 * Turns the docking control's active-pane changes into a messenger broadcast: the bound command
 * receives the change arguments and, only when the newly active pane's header text equals the
 * translated run-record title, sends the folder of the current project archive with the token
 * "SetPsNRunTableDirectory".
 */
using DravoLio.Services;
using DravoLio.ViewModels;
using DravoLio.Views.Pojo.ProjectExplorer;
using Telerik.Windows.Controls;
using DravoLio.Managers;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Command;
using Telerik.Windows.Controls.Docking;
using System.IO;
using NGettext.Wpf;

namespace DravoLio.ViewModels
{
    public class ConsoleViewModel : ViewModelBase
    {
        readonly IConsoleService _consoleService;

        public ConsoleViewModel(IConsoleService consoleService)
        {
            this._consoleService = consoleService;
            this.ActivePaneChangedCommand = new RelayCommand<object>(x => ActivePaneChangedHandler(x));
        }

        public RelayCommand<object> ActivePaneChangedCommand { get; set; }

        private void ActivePaneChangedHandler(object args)
        {
            // The command parameter must be an ActivePangeChangedEventArgs; for any other type the
            // as-cast yields null.
            ActivePangeChangedEventArgs item = args as ActivePangeChangedEventArgs;
            if (item.NewPane != null && item.NewPane.Header != null && item.NewPane.Header.ToString() == Translation._("PsN: 模型记录"))
            {
                // GetDirectoryName drops the file name, so an archive at C:\Work\Proj\a.zip gives
                // C:\Work\Proj.
                string directory = Path.GetDirectoryName(EnvironmentManager.ZipFilePath);
                // Switching to the PsN run record pane makes the folder that holds the project
                // archive the working directory (handled by PsNRunRecordsViewModel).
                Messenger.Default.Send(new NotificationMessage<string>(this, directory, "SetPsNRunTableDirectory"));
            }
        }
    }
}
