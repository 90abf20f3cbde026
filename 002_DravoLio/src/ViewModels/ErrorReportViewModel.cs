/*
 * Backs the error report dialog. It holds the exception plus the user's email and message, and
 * offers sending, saving as HTML or cancelling. Sending and saving both pass DravolioException to
 * MailHelper, so it must be set beforehand.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Win32;
using NGettext.Wpf;
using System;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Helpers;
using static NGettext.Wpf.Translation;

namespace DravoLio.ViewModels
{
    public class ErrorReportViewModel : ViewModelBase
    {
        private String _fromEmail;
        private String _userMessage;
        /// <summary>
        /// Set by the caller before the dialog opens; both send and save include it in the report.
        /// </summary>
        public Exception DravolioException { get; set; }
        public ErrorReportViewModel()
        {
            this.SendCommand = new RelayCommand<object>((x) => { SendHandler(x); });
            this.SaveCommand = new RelayCommand<object>((x) => { SaveHandler(x); });
            this.CancelCommand = new RelayCommand<object>((x) => { CancelHandler(x); });
        }
        public RelayCommand<object> SendCommand { get; set; }
        public RelayCommand<object> SaveCommand { get; set; }
        public RelayCommand<object> CancelCommand { get; set; }
        public string FromEmail
        {
            get { return _fromEmail; }
            set
            {
                if (_fromEmail != value)
                {
                    _fromEmail = value;
                    OnPropertyChanged("FromEmail");
                }
            }
        }
        public string UserMessage
        {
            get { return _userMessage; }
            set
            {
                if (_userMessage != value)
                {
                    _userMessage = value;
                    OnPropertyChanged("UserMessage");
                }
            }
        }
        private void SendHandler(object args)
        {
            // Sends the user's address, message and the stored exception; DravolioException must be set
            // before the dialog is shown.
            MailHelper.Send(FromEmail, UserMessage, DravolioException);

            DispatcherHelper.RunAsync(() =>
            {
            });
        }
        private void SaveHandler(object args)
        {
            var _dialog = DialogHelper.GetInstance().SaveFileDialog("HTML files(*.htnl)|*.html");
            // The default name comes from a translated format string filled with the product name
            // and Common.DravolioVersion.
            _dialog.FileName = String.Format(_("{0} {1} 错误报告"), "DravoLio Studio", Common.DravolioVersion);
            _dialog.DefaultExt = ".html";
            var _result = _dialog.ShowDialog();
            // Only an OK result writes the report, and File.WriteAllText replaces any existing
            // file with that name.
            if (_result == true)
            {
                System.IO.File.WriteAllText(_dialog.FileName, MailHelper.CreateHtmlReport(UserMessage, DravolioException));
                DispatcherHelper.RunAsync(() =>
                {
                });
            }
        }
        private void CancelHandler(object args)
        {
			// The command parameter is expected to be the dialog's RadWindow, which is closed
			// directly on the calling thread.
			var window = args as Telerik.Windows.Controls.RadWindow;
			window.Close();
			DispatcherHelper.RunAsync(() =>
            {
            });
        }
    }
}
