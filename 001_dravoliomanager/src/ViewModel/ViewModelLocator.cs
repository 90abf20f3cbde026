namespace dravolio_manager.ViewModel
{
    using System.Windows;
    using Utility;
    using CommonServiceLocator;
    using GalaSoft.MvvmLight.Ioc;


    /// <summary>
    /// ViewModelLocator定位服务，初始化并提供全局访问ViewModel的接口
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Registers each view model with SimpleIoc. Unkeyed GetInstance returns the same cached
        /// instance every time, so each property below hands out a shared singleton.
        /// </summary>
        public ViewModelLocator()
        {
            // Must run before any property below resolves, since ServiceLocator.Current goes
            // through this provider.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<UserCenterViewModel>();
            SimpleIoc.Default.Register<ModulesViewModel>();
            SimpleIoc.Default.Register<UpdateViewModel>();
            SimpleIoc.Default.Register<UserAgreementViewModel>();
        }

        /// <summary>
        /// Returns the locator declared under the "Locator" key in the application resources.
        /// </summary>
        public static ViewModelLocator GetInstance()
        {
            return (ViewModelLocator)Application.Current.Resources["Locator"];
        }

        public MainViewModel Main
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        public UserCenterViewModel UserCenter
        {
            get
            {
                return ServiceLocator.Current.GetInstance<UserCenterViewModel>();
            }
        }
        public ModulesViewModel Modules
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ModulesViewModel>();
            }
        }
        public UpdateViewModel Update
        {
            get
            {
                return ServiceLocator.Current.GetInstance<UpdateViewModel>();
            }
        }
        public UserAgreementViewModel UserAgreement
        {
            get
            {
                return ServiceLocator.Current.GetInstance<UserAgreementViewModel>();
            }
        }

        public static void Cleanup()
        {
        }
    }

}
