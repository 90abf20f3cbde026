using System.Collections.ObjectModel;
using DravoLio.Managers;
using DravoLio.Views.Pojo;
using Translation = NGettext.Wpf.Translation;

namespace DravoLio.Services.Logics
{
    /// <summary>
    /// Checks of the first-run wizard; the directory checks are those of ServiceBase.
    /// </summary>
    public class WizardService : ServiceBase, IWizardService
    {
        /// <summary>
        /// WFN needs wfn.bat, PsN perl.exe and R R.exe directly in the selected folder.
        /// </summary>
        public bool ValidateSupportTerminalDirectory(SupportTerminalType type, string selectedPath)
        {
            switch (type)
            {
                case SupportTerminalType.WFN:
                    return ValidateWFNDirectory(selectedPath);
                case SupportTerminalType.PsN:
                    return ValidatePsNDirectory(selectedPath);
                case SupportTerminalType.R:
                    return ValidateRDirectory(selectedPath);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Light first and Dark second: WizardViewModel maps index 0 to Theme.Light and 1 to
        /// Theme.Dark.
        /// </summary>
        public ObservableCollection<ThemePojo> InitThemeItems()
        {
            ObservableCollection<ThemePojo> themes = new ObservableCollection<ThemePojo>();
            themes.Add(new ThemePojo { Title = Translation._("浅色主题"), ImagePath = "/Views/Images/Themes/Light.png" });
            themes.Add(new ThemePojo { Title = Translation._("暗色主题"), ImagePath = "/Views/Images/Themes/Dark.png" });
            return themes;
        }
    }
}
