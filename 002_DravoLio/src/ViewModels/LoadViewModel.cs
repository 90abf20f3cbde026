/*
 * Backs the loading screen. On construction it copies the version strings from ViewModelLocator
 * into the shared Common statics, then sets the initial load message and version text. Both are
 * bindable properties that raise a change notice only when the new value differs from the old.
 */
using DravoLio.Utilities.Commons;
using NGettext.Wpf;

namespace DravoLio.ViewModels
{
    public class LoadViewModel : ViewModelBase
    {
        #region Private Property

        private string _loadMessage;
        private string _versionMessage;

        #endregion

        #region Constructor

        public LoadViewModel()
        {
            // AboutViewModel reads Common.DravolioVersion later, so this view model must be created
            // first or the about box shows an empty version.
            Common.DravolioVersion = ViewModelLocator.DravoLioVersion;
            // Like the DravoLio version, the EBT version is published to Common here for other
            // code to read later.
            Common.EbtVersion = ViewModelLocator.EbtVersion;
            // The message is passed through Translation._, so it is shown in the language of the
            // active translation catalog.
            _loadMessage = Translation._("正在初始化...");
            _versionMessage = ViewModelLocator.DravoLioVersion;
        }

        #endregion

        #region Public Property

        public string LoadMessage
        {
            get { return _loadMessage; }
            set
            {
                if (_loadMessage != value)
                {
                    _loadMessage = value;
                    OnPropertyChanged("LoadMessage");
                }
            }
        }

        public string VersionMessage
        {
            get { return _versionMessage; }
            set
            {
                if (_versionMessage != value)
                {
                    _versionMessage = value;
                    OnPropertyChanged("VersionMessage");
                }
            }
        }

        #endregion
    }
}
