namespace dravolio_manager.ViewModel
{
    using Newtonsoft.Json.Linq;

    using Utility;
    using GalaSoft.MvvmLight;
    using dravolio_manager.Manager;

    /// <summary>
    /// Holds the login name, password and skipped version, mirrored into StateManager's UserConfig.
    /// Name and password are stored DES-encrypted, and the skip version as plain text.
    /// </summary>
    public class UserCenterViewModel : ViewModelBase
    {
        public bool HasLogin = false; 
        private string _userName;
        private string _userPassword;
        private string _skipVersion;
        /// <summary>
        /// Static, so these are shared by all instances and overwritten by each construction.
        /// </summary>
        private static string _orignName;
        private static string _orignPassword;
        public UserCenterViewModel()
        {
            
            // If any of the three config keys is missing, name, password and skip version all
            // become empty. If decryption fails or yields an empty name, name and password both
            // become the test account.
            try
            {
                _orignName = (string)((JValue)StateManager.Instance.UserConfig["name"]).Value;
                _orignPassword = (string)((JValue)StateManager.Instance.UserConfig["psd"]).Value;
                _skipVersion = (string)((JValue)StateManager.Instance.UserConfig["skip_version"]).Value;
                try
                {
                    _userPassword = DESHelper.Decrypt(_orignPassword, Commons.DESKey);
                    _userName = DESHelper.Decrypt(_orignName, Commons.DESKey);
                    if (string.IsNullOrEmpty(_userName))
                    {
                        _userName = Commons.TEST_ACCOUNT;
                        _userPassword = Commons.TEST_ACCOUNT;
                    }
                }
                catch
                {
                    _userName = Commons.TEST_ACCOUNT;
                    _userPassword = Commons.TEST_ACCOUNT;
                }
                
            }
            catch
            {
                _orignName = Commons.TEST_ACCOUNT;
                _orignPassword = Commons.TEST_ACCOUNT;
                _skipVersion = "";
                _userName = "";
                _userPassword = "";
            }

        }

        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                if (_userName != value)
                {
                    _userName = value;
                    // Without a loaded config only the field changes, and nothing is persisted.
                    if (StateManager.Instance.UserConfig != null)
                    {
                        ((JValue)StateManager.Instance.UserConfig["name"]).Value = DESHelper.Encrypt(_userName, Commons.DESKey);
                    }
                }
            }
        }
        public string SkipVersion
        {
            get
            {
                return _skipVersion;
            }
            set
            {
                if (_skipVersion != value)
                {
                    _skipVersion = value;
                    if (StateManager.Instance.UserConfig != null)
                    {
                        ((JValue)StateManager.Instance.UserConfig["skip_version"]).Value = _skipVersion;
                    }
                }
            }
        }

        public string UserPassword
        {
            get
            {
                return _userPassword;
            }
            set
            {
                if (_userPassword != value)
                {
                    _userPassword = value;

                    if (StateManager.Instance.UserConfig != null)
                    {
                        ((JValue)StateManager.Instance.UserConfig["psd"]).Value = DESHelper.Encrypt(_userPassword, Commons.DESKey);
                    }
                }
            }
        }
    }
}
