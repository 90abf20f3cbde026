/*
 * Supplies the about screen with two texts: the version, copied once from Common.DravolioVersion
 * when the view model is built, and the open-source component text, which is fetched from the
 * IAboutService on first read and cached.
 */
using DravoLio.Services;
using DravoLio.Utilities.Commons;

namespace DravoLio.ViewModels
{
    public class AboutViewModel : ViewModelBase
    {
        private readonly IAboutService _aboutService;
        private string _versionMessage;
        private string _openSourceComponent;

        public AboutViewModel(IAboutService aboutService)
        {
            _aboutService = aboutService;
            VersionMessage = Common.DravolioVersion;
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

        public string OpenSourceComponentInfo
        {
            get
            {
                // An empty or null result is not cached, so every read asks the service again
                // until it returns some text.
                if (string.IsNullOrEmpty(_openSourceComponent))
                {
                    _openSourceComponent = _aboutService.GetOpenSourceComponentText();
                }
                return _openSourceComponent;
            }
        }
    }
}
