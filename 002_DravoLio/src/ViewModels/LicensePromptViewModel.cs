/*
 * Holds the license message for a prompt window and closes that window on request by finding,
 * among the open RadWindows, the one whose UserControl content has this instance as its
 * DataContext.
 */
using GalaSoft.MvvmLight.Command;

using NLog;
using Telerik.Windows.Controls;
using Resources = DravoLio.Startup.Localization.Languages.Common.Resources;

using System;
using System.Windows.Controls;

namespace DravoLio.ViewModels
{
    public class  LicensePromptViewModel : ViewModelBase
    {
        private string _licensePrompt;


        public LicensePromptViewModel()
        {
            this.CloseCommand = new RelayCommand(this.CloseHandler);
        }

        public RelayCommand CloseCommand { get; set; }

        #region Handler
        private void CloseHandler()
        {
            var windows = RadWindowManager.Current.GetWindows();
            foreach (WindowBase win in windows)
            {
                LicensePromptViewModel viewModel = (win.Content as UserControl).DataContext as LicensePromptViewModel;
                // Reference comparison, so only the window bound to this exact instance closes,
                // and the loop stops at the first match.
                if (viewModel == this)
                {
                    win.Close();
                    break;
                }
            }
        }
        #endregion

        #region Properties
        public String LicensePrompt
        {
            get
            {
                return this._licensePrompt;
            }
            set
            {
                // Notifies the view only when the text actually changes.
                if (this._licensePrompt != value)
                {
                    this._licensePrompt = value;

                    base.OnPropertyChanged("LicensePrompt");
                }
            }
        }
        #endregion
    }


}
