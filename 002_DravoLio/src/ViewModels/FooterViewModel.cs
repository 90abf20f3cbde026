/*
 * Drives the footer status bar. The constructor subscribes a callback to the shared realtime
 * progress service, and on each tick the callback turns a status, a message and a percentage into
 * the busy flag, busy text, progress value and background colour that the view binds to. Each
 * setter raises PropertyChanged only when the value actually changes, so repeated identical ticks
 * cause no view updates.
 */
using DravoLio.Models.BackgroundService;
using System.IO;
 

namespace DravoLio.ViewModels
{
    public class FooterViewModel: ViewModelBase
    {
        private bool _isBusy;
        private string _busyContent;
        private int _progressValue;

        /// <summary>
        /// This colour is used while idle or while progress lies in 0–100. The warning colour below
        /// replaces it when progress falls outside that range.
        /// </summary>
        private static string _normalBgColor = "#FF0066aa";
        private static string _warningBgColor = "#FFCA5100";

        private string _background;

        public FooterViewModel()
        {
            _isBusy = false;
            _busyContent = "";
            _background = _normalBgColor;

            // The handler is registered once per instance, in the constructor. From then on
            // GetTaskProgressHandler runs on each tick of the service's timer.
            DravoLio.Models.BackgroundService.RealtimeProgressService.GetInstance().RegistTimerTickDelegate(GetTaskProgressHandler);
        }

        /// <summary>
        /// The value is recomputed on every read and never announced with PropertyChanged here. It
        /// is null outside project mode; otherwise it is the zip file name without its extension,
        /// so a path ending in study.zip gives "study".
        /// </summary>
        public string ProjectName
        {
            get
            {
                string projectName = null;
                if(Managers.EnvironmentManager.CurrentEnvironmentMode == DravoLio.Managers.EnvironmentMode.Project)
                {
                    string zipFilePath = Managers.EnvironmentManager.ZipFilePath;
                    projectName =  Path.GetFileNameWithoutExtension(zipFilePath);
                }
                return projectName;
            }
        }

        //视图绑定属性
        public bool IsBusy
        {
            get{
                return _isBusy;
            }
            set{
                if(_isBusy != value)
                {
                    _isBusy = value;

                    OnPropertyChanged("IsBusy");
                }
            }
        }

        public string BusyContent
        {
            get{
                return _busyContent;
            }
            set{
                if(_busyContent != value)
                {
                    _busyContent = value;

                    OnPropertyChanged("BusyContent");
                }
            }
        }

        public string Background
        {
            get
            {
                return _background;
            }
            set
            {
                if(_background != value)
                {
                    _background = value;

                    OnPropertyChanged("Background");
                }
            }
        }

        public int ProgressValue
        {
            get{
                return _progressValue;
            }
            set{
                if(_progressValue != value)
                {
                    _progressValue = value;

                    OnPropertyChanged("ProgressValue");
                }
            }
        }
        
        /// <summary>
        /// 服务获取信息回调函数
        /// </summary>
        /// <param name="status"></param>
        /// <param name="message"></param>
        /// <param name="progress"></param>
        private void GetTaskProgressHandler(int status, string message, int progress)
        {
            // Status -1 means idle: the bar is cleared and the background reset, but BusyContent
            // and ProgressValue keep their last values.
            if (status == -1)
            {
                this.IsBusy = false;
                this.Background = _normalBgColor;
                
                return;
            }
            // progress backgroup
            this.IsBusy = true;

            // An in-range progress is shown as a percentage, so message "Running" with 42 gives
            // "Running 42%". Any other value, such as -5, shows the message alone on the warning
            // background.
            if (progress >= 0 && progress <= 100)
            {
                this.BusyContent = message + " " + progress + "%";
                this.Background = _normalBgColor;
            }
            else{
                this.BusyContent = message;
                this.Background = _warningBgColor;
            }
            
            // The value is assigned even when it is out of range, so the bound progress value can
            // receive numbers below 0 or above 100.
            this.ProgressValue = progress;
        }
    }
}
