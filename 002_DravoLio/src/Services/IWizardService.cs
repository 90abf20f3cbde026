/*
 * Wizard contract: checks a chosen folder against a supported terminal type and supplies theme
 * choices for binding.
 */
using System.Collections.ObjectModel;
using DravoLio.Managers;
using DravoLio.Views.Pojo;


namespace DravoLio.Services
{
    public interface IWizardService
    {
        bool ValidateSupportTerminalDirectory(SupportTerminalType type, string selectedPath);

        ObservableCollection<ThemePojo> InitThemeItems();

    }
}
