namespace dravolio_manager.ViewModel
{
    using dravolio_manager.Service;
    using GalaSoft.MvvmLight;

    /// <summary>
    /// The agreement text is fetched on first read and cached. A null or empty result is fetched
    /// again on the next read.
    /// </summary>
    public class UserAgreementViewModel: ViewModelBase
    {
        private string _userAgreementInfo;
        public string UserAgreementInfo
        {
            get
            {
                if (string.IsNullOrEmpty(_userAgreementInfo))
                {
                    _userAgreementInfo = RemoteInfoService.GetInstance().GetUserAgreement();
                }
                return _userAgreementInfo;
            }
        }
    }
}
