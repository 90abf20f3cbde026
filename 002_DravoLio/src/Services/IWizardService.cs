using System.Collections.ObjectModel;
using System.Windows;
using Kveer.XmlRPC;
using DravoLio.Common.Resource;
using DravoLio.Managers;
using DravoLio.Models;
using DravoLio.Utilities.Cataline;
using DravoLio.Views.Pojo;
using DravoLio.Views.Pojo.ProjectExplorer;
using DravoLio.Views.Pojo.Tree;
using NLog;
using Telerik.Windows.Controls;


namespace DravoLio.Services
{
    /// <summary>
    /// Setup wizard checks: terminal directory validation and the list of theme choices.
    /// </summary>
    public interface IWizardService
    {
        /// <summary>
        /// Returns false when the selected path does not suit the given terminal type, so the
        /// wizard can reject it.
        /// </summary>
        bool ValidateSupportTerminalDirectory(SupportTerminalType type, string selectedPath);

        ObservableCollection<ThemePojo> InitThemeItems();

    }
}
