/*
 * Runs a first-run setup wizard on a Telerik RadWizard that collects install folders for WFN, PsN
 * and R, a default working folder, a UI theme and a UI language. The constructor fills its state
 * from EnvironmentManager.DravolioEnvironment without raising change notifications, then creates
 * the relay commands the view binds to. The folder-picker and validate commands check folders
 * through IWizardService and show an alert when a check fails. The validate and skip handlers move
 * the wizard forward by giving the clicked button the MoveCurrentToNext command. FinishHandler
 * closes the host window, writes the choices back to the shared environment, saves the
 * configuration and restarts the application.
 */
using System;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using Microsoft.WindowsAPICodePack.Dialogs;
using NGettext.Wpf;
using Telerik.Windows.Controls.Wizard;
using DravoLio.Managers;
using DravoLio.Models.EnvironmentService;
using DravoLio.Utilities.Helpers;
using DravoLio.Services;
using System.Windows;
using System.Windows.Controls.Primitives;
using DravoLio.Views.Pojo;

namespace DravoLio.ViewModels
{
    public class WizardViewModel : ViewModelBase
    {
        /// <summary>
        /// Supplies the theme list and the folder checks. It is the only injected dependency;
        /// everything else is read and written through the static EnvironmentManager.
        /// </summary>
        private readonly IWizardService _wizardService;

        #region Properties

        /// <summary>
        /// The false initializer is replaced in Init by the environment's flag. Init then forces it
        /// to true whenever a WFN directory is stored.
        /// </summary>
        private bool _wfnEnabled = false;
        private string _wfnInstallDirectory;
        private bool _psnEnabled;
        private string _psnInstallDirectory;
        private string _rInstallDirectory;
        private string _defaultWorkingDirectory;

        private ObservableCollection<ThemePojo> _themeItems;
        /// <summary>
        /// Index 1 stands for Theme.Dark and any other value for Theme.Light. Init uses this
        /// mapping when reading the theme and FinishHandler uses it when writing it.
        /// </summary>
        private int _selectedThemeIndex;

        private ObservableCollection<string> _languageItems;
        /// <summary>
        /// Index 1 pairs with "en-US" and any other value with "zh-CN", following the order in
        /// which Init adds the two entries.
        /// </summary>
        private int _selectedLanguageIndex;

        #endregion

        #region RelayCommand

        /// <summary>
        /// Expects the wizard's RadWindow as its parameter.
        /// </summary>
        public RelayCommand<Object> LostFocusCommand { get; set; }
        /// <summary>
        /// Takes a string key that names which folder to pick, such as "wfnInstallDirectory" or
        /// "defaultWorkingDirectory".
        /// </summary>
        public RelayCommand<Object> OpenFolderCommand { get; set; }

        /// <summary>
        /// Both validate commands, and both skip commands below, expect the clicked RadButton as
        /// their parameter, because they advance the wizard through that button.
        /// </summary>
        public RelayCommand<Object> ValidatePsNCommand { get; set; }
        public RelayCommand<Object> ValidateWFNCommand { get; set; }

        public RelayCommand<Object> SkipWFNCommand { get; set; }
        public RelayCommand<Object> SkipPsNCommand { get; set; }

        /// <summary>
        /// Cancel and Finish expect the RadWizard itself as their parameter.
        /// </summary>
        public RelayCommand<Object> CancelCommand { get; set; }
        public RelayCommand<Object> FinishCommand { get; set; }

        #endregion

        /// <summary>
        /// Init writes backing fields, not properties, so nothing is notified while the view model
        /// is being built.
        /// </summary>
        public WizardViewModel(IWizardService wizardService)
        {
            this._wizardService = wizardService;

            Init();
            InitCommands();
        }

        /// <summary>
        /// Every setter in this class raises PropertyChanged only when the value actually changes,
        /// so assigning the current value again notifies nothing.
        /// </summary>
        public bool WfnEnabled
        {
            get { return _wfnEnabled; }
            set
            {
                if (this._wfnEnabled != value)
                {
                    this._wfnEnabled = value;
                    OnPropertyChanged("WfnEnabled");
                }
            }
        }

        public bool PsnEnabled
        {
            get { return _psnEnabled; }
            set
            {
                if (this._psnEnabled != value)
                {
                    this._psnEnabled = value;
                    OnPropertyChanged("PsnEnabled");
                }
            }
        }

        /// <summary>
        /// The getter turns null into an empty string, so bindings and the IsNullOrEmpty checks
        /// never see null here. A null set through the setter becomes empty again on the next read,
        /// and that rewrite raises no notification.
        /// </summary>
        public string WfnInstallDirectory
        {
            get
            {
                if (_wfnInstallDirectory == null)
                {
                    this._wfnInstallDirectory = string.Empty;
                }

                return _wfnInstallDirectory;
            }

            set
            {
                if (this._wfnInstallDirectory != value)
                {
                    this._wfnInstallDirectory = value;
                    OnPropertyChanged("WfnInstallDirectory");
                }

            }
        }

        /// <summary>
        /// Unlike the WFN getter, this one returns the field as stored, which may be null. Callers
        /// test it with string.IsNullOrEmpty.
        /// </summary>
        public string PsnInstallDirectory
        {
            get { return _psnInstallDirectory; }

            set
            {
                if (this._psnInstallDirectory != value)
                {
                    this._psnInstallDirectory = value;
                    OnPropertyChanged("PsnInstallDirectory");
                }
            }
        }

        /// <summary>
        /// Null or empty is normalised to "". Because Init never assigns this field, it reads as
        /// empty until a folder is picked.
        /// </summary>
        public string RInstallDirectory
        {
            get
            {
                if (string.IsNullOrEmpty(_rInstallDirectory))
                {
                    this._rInstallDirectory = "";
                }
                return _rInstallDirectory;
            }

            set
            {
                if (this._rInstallDirectory != value)
                {
                    this._rInstallDirectory = value;
                    OnPropertyChanged("RInstallDirectory");
                }
            }
        }

        public string DefaultWorkingDirectory
        {
            get { return _defaultWorkingDirectory; }

            set
            {
                if (this._defaultWorkingDirectory != value)
                {

                    this._defaultWorkingDirectory = value;
                    OnPropertyChanged("DefaultWorkingDirectory");
                }
            }

        }

        /// <summary>
        /// Replacing the whole collection raises ThemeItems. Items added to or removed from the
        /// existing collection are reported by ObservableCollection itself.
        /// </summary>
        public ObservableCollection<ThemePojo> ThemeItems {
            get
            {
                return _themeItems;
            }
            set
            {
                if (_themeItems != value)
                {
                    _themeItems = value;
                    OnPropertyChanged("ThemeItems");
                }
            }
        }

        public int SelectedThemeIndex
        {
            get
            {
                return _selectedThemeIndex;
            }
            set
            {
                if (_selectedThemeIndex != value)
                {
                    _selectedThemeIndex = value;
                    OnPropertyChanged("SelectedThemeIndex");
                }
            }
        }

        public ObservableCollection<string> LanguageItems
        {
            get
            {
                return _languageItems;
            }
            set
            {
                if(_languageItems != value)
                {
                    _languageItems = value;
                    OnPropertyChanged("LanguageItems");
                }
            }
        }

        public int SelectedLanguageIndex
        {
            get
            {
                return _selectedLanguageIndex;
            }
            set
            {
                if(_selectedLanguageIndex != value)
                {
                    _selectedLanguageIndex = value;
                    OnPropertyChanged("SelectedLanguageIndex");
                }
            }
        }

        #region Methods

        /// <summary>
        /// Fills the backing fields directly, so no change notifications fire during construction.
        /// Themes, WFN flag, theme index, language list and the stored directories all come from
        /// EnvironmentManager.DravolioEnvironment.
        /// </summary>
        private void Init()
        {

            //add Themes
            this._themeItems = _wizardService.InitThemeItems();

            //add WFN
            this._wfnEnabled = EnvironmentManager.DravolioEnvironment.WfnEnabled;

            //add UI Theme
            if (EnvironmentManager.DravolioEnvironment.CurrrentTheme == Theme.Dark)
            {
                this._selectedThemeIndex = 1;
            }
            else
            {
                this._selectedThemeIndex = 0;
            }

            //add Language			
            this._languageItems = new ObservableCollection<string>();

            // The order of these two adds fixes the index mapping. Position 0 goes with "zh-CN"
            // and position 1 with "en-US", both here and in FinishHandler.
            this._languageItems.Add("中文");
            this._languageItems.Add("英文");

            // Only an exact "en-US" selects index 1; any other stored language, including another
            // English culture, falls back to index 0.
            if (EnvironmentManager.DravolioEnvironment.CurrrentLanguage.Equals("en-US"))
            {
                this._selectedLanguageIndex = 1;
            }
            else
            {
                this._selectedLanguageIndex = 0;
            }

            #region set value from environment

            // These assignments bypass the setters like the rest of Init. A null from the
            // environment stays null in the fields until a getter normalises it.
            _wfnInstallDirectory = EnvironmentManager.DravolioEnvironment.WfnDirectory;
            _psnInstallDirectory = EnvironmentManager.DravolioEnvironment.PsnDirectory;

            _defaultWorkingDirectory = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory;

            //update WFNEnabled
            if (!string.IsNullOrEmpty(WfnInstallDirectory))
            {
                this._wfnEnabled = true;
                EnvironmentManager.DravolioEnvironment.WfnEnabled = this._wfnEnabled;
            }


            #endregion
        }

        private void InitCommands()
        {
            // The null checks keep existing instances if this runs again. No command is given a
            // CanExecute, so every command is always enabled.
            if (LostFocusCommand == null)
            {
                LostFocusCommand = new RelayCommand<object>(x => LostFocusHandler(x));
            }

            if (OpenFolderCommand == null)
            {
                OpenFolderCommand = new RelayCommand<object>(x => OpenFolderHandler(x));
            }

            if(ValidatePsNCommand == null)
            {
                ValidatePsNCommand = new RelayCommand<object>(x => ValidatePsNHandler(x));
            }

            if(ValidateWFNCommand == null)
            {
                ValidateWFNCommand = new RelayCommand<object>(x => ValidateWFNHandler(x));
            }

            if (SkipWFNCommand == null)
            {
                SkipWFNCommand = new RelayCommand<object>(x => SkipWFNHandler(x));
            }

            if(CancelCommand == null)
            {
                CancelCommand = new RelayCommand<object>(x => CancelHandler(x));
            }

            if (FinishCommand == null)
            {
                FinishCommand = new RelayCommand<object>(x => FinishHandler(x));
            }

            if(SkipPsNCommand == null)
            {
                SkipPsNCommand = new RelayCommand<object>(x => SkipPsNHandler(x));
            }
        }

        private void LostFocusHandler(object args)
        {
            // Clears IsTopmost on the wizard window when it loses focus, so other windows can be
            // brought in front of it.
            RadWindow s = args as RadWindow;
            s.IsTopmost = false;
        }

        private void OpenFolderHandler(object args)
        {
            string type = args as string;
            // The dialog comes from the DialogHelper singleton and is set up here as a folder
            // picker with a translated title.
            CommonOpenFileDialog dialog = DialogHelper.GetInstance().OpenFolderDialog();
            dialog.IsFolderPicker = true;

            dialog.Title = Translation._("请选择文件夹");

            // This first switch only chooses the starting folder: the matching property if it is
            // non-empty, otherwise the environment's default working folder.
            // "defaultWorkingDirectory" has no case here, so it falls to default and opens at the
            // stored folder, not at the value shown in the wizard.
            switch (type)
            {
                case "wfnInstallDirectory":
                    if (!string.IsNullOrEmpty(this.WfnInstallDirectory))
                        dialog.InitialDirectory = this.WfnInstallDirectory;
                    else
                        dialog.InitialDirectory = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory;

                    break;
                case "psnInstallDirectory":
                    if (!string.IsNullOrEmpty(this.PsnInstallDirectory))
                        dialog.InitialDirectory = this.PsnInstallDirectory;
                    else
                        dialog.InitialDirectory = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory;
                    break;
                case "rInstallDirectory":
                    if (!string.IsNullOrEmpty(this.RInstallDirectory))
                        dialog.InitialDirectory = this.RInstallDirectory;
                    else
                        dialog.InitialDirectory = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory;
                    break;
                default:
                    dialog.InitialDirectory = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory;
                    break;
            }





            // A cancelled dialog leaves every property unchanged.
            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                string msg = string.Empty;

                // An unknown key matches no case, so nothing is stored. The default working folder
                // is taken without any check.
                switch (type)
                {
                    case "defaultWorkingDirectory":

                        this.DefaultWorkingDirectory = dialog.FileName;
                        break;
                    case "wfnInstallDirectory":
                        // The check only decides whether an alert is shown. The picked folder is
                        // stored either way, so an invalid WFN folder stays in place until the
                        // validate command rejects it or the user picks another.
                        bool wfnResult = this._wizardService.ValidateSupportTerminalDirectory(SupportTerminalType.WFN, dialog.FileName);
                        msg = string.Format(Translation._("{0} 安装目录不正确。"), "WFN");

                        if (!wfnResult)
                        {
                            PopupAlertUI(msg, Translation._("错误"));
                        }

                        this.WfnInstallDirectory = dialog.FileName;

                        break;
                    case "psnInstallDirectory":
                        bool psnResult = this._wizardService.ValidateSupportTerminalDirectory(SupportTerminalType.PsN, dialog.FileName);
                        msg = string.Format(Translation._("{0} 安装目录不正确。"), "PsN");

                        if (!psnResult)
                        {
                            PopupAlertUI(msg, Translation._("错误"));
                        }
                        this.PsnInstallDirectory = dialog.FileName;
                        break;
                    case "rInstallDirectory":
                        bool rResult = this._wizardService.ValidateSupportTerminalDirectory(SupportTerminalType.R, dialog.FileName);
                        msg = string.Format(Translation._("{0} 安装目录不正确。"), "R");

                        if (!rResult)
                        {
                            PopupAlertUI(msg, Translation._("错误"));
                        }
                        this.RInstallDirectory = dialog.FileName;


                        break;
                }


            }
        }

        /// <summary>
        /// This checks the current PsnInstallDirectory. A false result and an exception from the
        /// service both show the same alert and leave the wizard on its current page. On success
        /// the clicked button gets MoveCurrentToNext as its command, which is then executed with
        /// the button as its parameter to advance the wizard.
        /// </summary>
        private void ValidatePsNHandler(object parameter)
        {
            string msg = string.Format(Translation._("{0} 安装目录不正确。"), "PsN");
            try
            {
                if (!_wizardService.ValidateSupportTerminalDirectory(SupportTerminalType.PsN, this.PsnInstallDirectory))
                {
                    PopupAlertUI(msg, Translation._("错误"));
                    return;
                }
            }
            catch (Exception)
            {
                PopupAlertUI(msg, Translation._("错误"));

                return;
            }

            RadButton bt = parameter as RadButton;
            bt.Command = RadWizardCommands.MoveCurrentToNext;
            bt.Command.Execute(bt);
        }

        /// <summary>
        /// Advances without checking the folder, then clears WfnEnabled. The directory is kept, and
        /// FinishHandler later rebuilds the flag from whether that directory is empty.
        /// </summary>
        private void SkipWFNHandler(object parameter)
        {
            RadButton bt = parameter as RadButton;
            bt.Command = RadWizardCommands.MoveCurrentToNext;
            bt.Command.Execute(bt);

            this.WfnEnabled = false;
        }

        /// <summary>
        /// Advances without checking the folder and clears PsnEnabled. The PsN directory is left
        /// untouched.
        /// </summary>
        private void SkipPsNHandler(object parameter)
        {
            RadButton bt = parameter as RadButton;
            bt.Command = RadWizardCommands.MoveCurrentToNext;
            bt.Command.Execute(bt);

            this.PsnEnabled = false;
        }

        /// <summary>
        /// Follows the same steps as the PsN validation and also sets WfnEnabled to true once the
        /// wizard has advanced.
        /// </summary>
        private void ValidateWFNHandler(object parameter)
        {
            string msg = string.Format(Translation._("{0} 安装目录不正确。"), "WFN");
            try
            {
                if (!_wizardService.ValidateSupportTerminalDirectory(SupportTerminalType.WFN, this.WfnInstallDirectory))
                {
                    PopupAlertUI(msg, Translation._("错误"));
                    return;
                }
            }
            catch (Exception)
            {
                PopupAlertUI(msg, Translation._("错误"));

                return;
            }

            RadButton bt = parameter as RadButton;
            bt.Command = RadWizardCommands.MoveCurrentToNext;
            bt.Command.Execute(bt);

            this.WfnEnabled = true;
        }

        /// <summary>
        /// Jumps back to the first page by index. The values already entered stay in the view
        /// model.
        /// </summary>
        private void CancelHandler(object parameter)
        {
            (parameter as RadWizard).SelectedPageIndex = 0;
        }

        /// <summary>
        /// The wizard and its host window are hidden and closed first. Window.GetWindow finds the
        /// window that contains the wizard. Everything after that only writes settings.
        /// </summary>
        private void FinishHandler(object parameter)
        {
            (parameter as RadWizard).Visibility = Visibility.Hidden;

            Window window = Window.GetWindow(parameter as RadWizard);
            window.Visibility = Visibility.Hidden;
            window.Close();

            // Only the WFN and PsN directories are copied to the environment in this method.
            EnvironmentManager.DravolioEnvironment.WfnDirectory = this.WfnInstallDirectory;
            EnvironmentManager.DravolioEnvironment.PsnDirectory = this.PsnInstallDirectory;


            #region set psn and wfn enable

            // Both enabled flags depend only on whether their directory is non-empty, which
            // overrides what the skip and validate handlers set. Example: if the user skips WFN
            // but a WFN directory was loaded in Init, WfnEnabled ends up true here again.
            if (string.IsNullOrEmpty(this.PsnInstallDirectory))
            {                
                this.PsnEnabled = false;
                EnvironmentManager.DravolioEnvironment.PsnEnabled = false;
            }
            else
            {
                this.PsnEnabled = true;
                EnvironmentManager.DravolioEnvironment.PsnEnabled = true;
            }
            if (string.IsNullOrEmpty(this.WfnInstallDirectory))
            {                
                this.WfnEnabled = false;
                EnvironmentManager.DravolioEnvironment.WfnEnabled = false;
            }
            else
            {
                this.WfnEnabled = true;
                EnvironmentManager.DravolioEnvironment.WfnEnabled = true;
            }

            #endregion

            // Uses the same mapping as Init: 1 gives Theme.Dark, and any other index gives
            // Theme.Light.
            if (SelectedThemeIndex == 1)
            {
                EnvironmentManager.DravolioEnvironment.CurrrentTheme = Theme.Dark;
            }
            else
            {
                EnvironmentManager.DravolioEnvironment.CurrrentTheme = Theme.Light;
            }

            // Index 1 writes "en-US" and any other index writes "zh-CN", the reverse of the check
            // in Init.
            if (SelectedLanguageIndex == 1)
            {
                EnvironmentManager.DravolioEnvironment.CurrrentLanguage = "en-US";
            }
            else
            {
                EnvironmentManager.DravolioEnvironment.CurrrentLanguage = "zh-CN";
            }
            
            // The working folder is set both on DravolioEnvironment and through
            // UpdateDefaultWorkingDirecotry before UpdateConfigFile. Keep both calls ahead of the
            // save so the saved file holds the new folder.
            EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory = DefaultWorkingDirectory;                
            EnvironmentManager.UpdateDefaultWorkingDirecotry(DefaultWorkingDirectory);
            
            EnvironmentManager.UpdateConfigFile();
            // UpdateConfigFile rewrites the user settings only when defaults were merged into them,
            // so the choices made here are written as well.
            UserEnvironmentSingleton.GetInstance().UpdateGlobalApply();

            // The restart is the last step, so it runs only after UpdateConfigFile and
            // UpdateGlobalApply have both been called.
            Main.Restart();
            

        }

        #endregion
    }
}
