/*
 * Base for view models that adds property-change notification and shared dialog helpers. Setters
 * compare with the old value and raise PropertyChanged only on a real change, and ViewFont picks a
 * default font from the UI culture on first read. The dialog helpers build Telerik RadWindow
 * dialogs styled from named application resources. The Popup variants that return bool capture the
 * user's answer through the dialog's Closed callback. ThrowExceptionDialog is static and marshals
 * to the UI dispatcher so it can be called from any thread.
 */
using System.ComponentModel;
using GalaSoft.MvvmLight;
using Telerik.Windows.Controls;
using System.Windows;
using DravoLio.Views.Pojo;
using GalaSoft.MvvmLight.Threading;
using NGettext;
using NGettext.Wpf;
using System.Windows.Markup;
using System.Threading;
using static NGettext.Wpf.Translation;

namespace DravoLio.ViewModels
{
    /// <summary>
    /// MvvmLight's ViewModel that additionally supports 
    /// view binding via INotifyPropertyChanged
    /// </summary>
    public class ViewModelBase : ViewModelLocator, INotifyPropertyChanged
    {
        public ViewModelBase() { }
        /* ==========================================
         * View数据绑定
         * ==========================================*/
        #region ViewBound

        private bool _confirmDialogFlag = false;
        private string _savedDialogFlag;
        /// <summary>
        /// Backing field for Lang; holds whatever the setter last received and is null until then.
        /// </summary>
        private string _lang;
        /// <summary>
        /// Null until set or first read; the ViewFont getter fills it on first read.
        /// </summary>
        private string _viewFont;

        public string Lang
        {
            get { return _lang; }
            set
            {
                // Notifies only when the value differs, so assigning the same string twice raises
                // one change.
                if (_lang != value)
                {
                    _lang = value;
                    this.OnPropertyChanged("Lang");
                }
            }
        }

        /// <summary>
        /// 界面字体
        /// </summary>
        public string ViewFont
        {
            // Lazy default: on first read with no value set, a zh-CN UI culture gets the Chinese
            // font name and every other culture gets Segoe UI. The choice is cached in _viewFont,
            // so a later culture change does not alter it.
            get { if (_viewFont == null)
                {
                    if (Thread.CurrentThread.CurrentUICulture.Name.Equals("zh-CN")) 
                    {
                        _viewFont = "微软雅黑";
                    }
                    else
                    {
                        _viewFont = "Segoe UI";
                    }
                }
                return _viewFont; 
            }
            set
            {
                // Setting a font replaces the culture default and notifies bindings; setting null
                // makes the next read choose the culture default again.
                if (_viewFont != value)
                {
                    _viewFont = value;
                    this.OnPropertyChanged("ViewFont");
                }
            }
        }


        /// <summary>
        /// UI Event Handler
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 确认选择保存项目窗口
        /// </summary>
        public virtual bool ConfirmDialogFlag
        {
            get
            {
                return _confirmDialogFlag;
            }
            set
            {
                // Virtual so derived view models can override it; the base keeps notify-on-change,
                // so setting the same value raises nothing.
                if (_confirmDialogFlag != value)
                {
                    _confirmDialogFlag = value;
                    this.OnPropertyChanged("ConfirmDialogFlag");
                }
            }
        }
        /// <summary>
        /// UI Event Handler
        /// </summary>
        /// <param name="propName"></param>
        protected virtual void OnPropertyChanged(string propName)
        {
            // With no subscribers the event is null and nothing is raised; propName must match the
            // property's name for bindings to refresh.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>
        /// 打开一个自定义的窗口
        /// </summary>
        /// <param name="args">窗口对象封装</param>
        protected virtual void OpenWindow(DialogWindow args)
        {
            // Header, size, button visibility, resize mode and content come from the DialogWindow.
            // The window is owned by and centred on the main window, with a minimum of 200 by 200.
            RadWindow window = new RadWindow
            {
                Style = Application.Current.Resources["CustomizedWindowStyle"] as Style,
                Header = args.WindowHeader,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Height = args.WindowHeight,
                Width = args.WindowWidth,
                HideMinimizeButton = args.HideMinimizeButton,
                HideMaximizeButton = args.HideMaximizeButton,
                ResizeMode = args.CanResize,
                Content = args.WindowContent,
                SizeToContent = true,
                MinHeight = 200,
                MinWidth = 200,
            };
            // ShowDialog is modal, so this method returns only after the window is closed.
            window.ShowDialog();
        }

        /// <summary>
        /// 打开一个自定义的检查更新窗口
        /// </summary>
        /// <param name="args">窗口对象封装</param>
        protected virtual void OpenCheckUpdateWindow(DialogWindow args)
        {
            // Same setup as OpenWindow except for the style resource, DravoLioCheckUpWindowStyle.
            RadWindow window = new RadWindow
            {
                Style = Application.Current.Resources["DravoLioCheckUpWindowStyle"] as Style,
                Header = args.WindowHeader,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Height = args.WindowHeight,
                Width = args.WindowWidth,
                HideMinimizeButton = args.HideMinimizeButton,
                HideMaximizeButton = args.HideMaximizeButton,
                ResizeMode = args.CanResize,
                Content = args.WindowContent,
                SizeToContent = true,
                MinHeight = 200,
                MinWidth = 200,
            };
            window.ShowDialog();
        }
        /// <summary>
        /// 打开RadControls提供的AlertDialog
        /// </summary>
        /// <param name="args">AlertDialog的参数，警告内容和警告头等</param>
        protected virtual void OpenAlertDialog(DialogParameters args)
        {
            // Overwrites WindowStyle and ContentStyle on the caller's DialogParameters, replacing
            // any styles the caller set. A missing resource key gives null through the as cast.
            args.WindowStyle = Application.Current.Resources["CustomizedWindowStyle"] as Style;
            args.ContentStyle = Application.Current.Resources["AlertContentStyle"] as Style;
            // The dialog's owner and callbacks are whatever the caller put on args.
            RadWindow.Alert(args);
        }
        /// <summary>
        /// 打开RadControls提供的ConfirmDialog
        /// </summary>
        /// <param name="args">ConfirmDialog的参数，警告内容和警告头等</param>
        protected virtual void OpenConfirmDialog(DialogParameters args)
        {
            // Same pattern as OpenAlertDialog with the confirm content style; the callbacks the
            // caller put on args receive the answer.
            args.WindowStyle = Application.Current.Resources["CustomizedWindowStyle"] as Style;
            args.ContentStyle = Application.Current.Resources["ConfirmContentStyle"] as Style;
            RadWindow.Confirm(args);
        }

        /// <summary>
        /// 自定义文字的RadControls提供的ConfirmDialog
        /// </summary>
        /// <param name="args">ConfirmDialog的参数，警告内容和警告头等</param>
        protected virtual void OpenCustomizedConfirmDialog(DialogParameters args)
        {
            // Differs from OpenConfirmDialog only in its content style, SaveOrNotSaveContentStyle.
            args.WindowStyle = Application.Current.Resources["CustomizedWindowStyle"] as Style;
            args.ContentStyle = Application.Current.Resources["SaveOrNotSaveContentStyle"] as Style;
            RadWindow.Confirm(args);
        }
        /// <summary>
        ///  生成Confirm和Run的 RadControls提供的ConfirmDialog
        /// </summary>
        /// <param name="args">ConfirmDialog的参数，警告内容和警告头等</param>
        protected virtual void OpenConfirmSaveAndRunDialog(DialogParameters args)
        {
            args.WindowStyle = Application.Current.Resources["CustomizedWindowStyle"] as Style;
            args.ContentStyle = Application.Current.Resources["SaveAndRunContentStyle"] as Style;
            // Unlike the alert and confirm helpers above, this one also makes the main window the
            // owner.
            args.Owner = Application.Current.MainWindow;
            RadWindow.Confirm(args);
        }
        /// <summary>
        /// 打开RadControls提供的PromptDialog
        /// </summary>
        /// <param name="args">PromptDialog的参数，警告内容和警告头等</param>
        protected virtual void OpenPromptDialog(DialogParameters args)
        {
            args.WindowStyle = Application.Current.Resources["CustomizedWindowStyle"] as Style;
            args.ContentStyle = Application.Current.Resources["RenameContentStyle"] as Style;
            args.Owner = Application.Current.MainWindow;
            // Prompt dialog with the rename content style; the entered text reaches the caller
            // only through callbacks it set on args.
            RadWindow.Prompt(args);
        }

        /// <summary>
        /// 生成AlertUI信息弹窗
        /// </summary>
        /// <param name="content">提示</param>
        /// <param name="header">页头提示</param>
        protected void PopupAlertUI(string content, string header = "信息")
        {
            // Header and OK text pass through the gettext lookup _, so they show in the current
            // translation. The top-window style is used here, unlike in the Open helpers.
            RadWindow.Alert(new DialogParameters
            {
                Header = _("信息"),
                Content = content,
                OkButtonContent = _("确定"),
                DefaultFocusedButton = ResponseButton.Accept,
                DialogStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current.MainWindow,
                WindowStyle = Application.Current.Resources["CustomizedTopWindowStyle"] as Style,
                ContentStyle = Application.Current.Resources["AlertContentStyle"] as Style
            });
        }

        /// <summary>
        /// 生成AlertUI信息弹窗且有OK按钮的事件
        /// </summary>
        /// <param name="content">提示</param>
        /// <param name="header">页头提示</param>
        protected bool PopupAlertUIWithEvent(string content, string header = "信息")
        {
            // flag starts false and is set only by the Closed callback when DialogResult is true;
            // the method returns whatever flag holds once RadWindow.Alert returns.
            bool flag = false;
            RadWindow.Alert(new DialogParameters
            {
                Header = _("信息"),
                Content = content,
                OkButtonContent = _("确定"),
                DefaultFocusedButton = ResponseButton.Accept,
                DialogStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current.MainWindow,
                WindowStyle = Application.Current.Resources["CustomizedTopWindowStyle"] as Style,
                ContentStyle = Application.Current.Resources["AlertContentStyle"] as Style,
                Closed = (object sender, WindowClosedEventArgs e) =>
                {
                    if (e.DialogResult == true)
                    {
                        flag = true;//点击yes
                    }

                },

            });
            return flag;
        }

        /// <summary>
        /// 生成ConfirmUI信息弹窗
        /// </summary>
        /// <param name="content">提示</param>
        /// <param name="header">页头提示</param>
        protected bool PopupConfirmUI(string content, string header = "信息")
        {
            bool flag = false;
            // Same capture as PopupAlertUIWithEvent: a closing result of true sets flag, and any
            // other result, including false or null, leaves it false.
            RadWindow.Confirm(new DialogParameters
            {
                Header = header,
                Content = content,
                DefaultFocusedButton = ResponseButton.Accept,
                DialogStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current.MainWindow,
                //需要执行代码
                Closed = (object sender, WindowClosedEventArgs e) =>
                {
                    if (e.DialogResult == true)
                    {
                        flag = true;//点击yes
                    }

                },
                WindowStyle = Application.Current.Resources["CustomizedTopWindowStyle"] as Style,
                ContentStyle = Application.Current.Resources["ConfirmContentStyle"] as Style
            });
            return flag;
        }
        /// <summary>
        /// 生成带complete选项的ConfirmUI信息弹窗
        /// </summary>
        /// <param name="content">提示</param>
        /// <param name="header">页头提示</param>
        protected bool PopupContainsCheckboxConfirmDialog(string content, string header = "信息")
        {
            bool flag = false;

            // Confirm dialog with the checkbox content style and the normal window style instead
            // of the top-window one; the answer is captured through Closed as in PopupConfirmUI.
            DialogParameters args = new DialogParameters();
            args.Header = header;
            args.Content = content;
            args.DefaultFocusedButton = ResponseButton.Accept;
            args.DialogStartupLocation = WindowStartupLocation.CenterOwner;
            args.Owner = Application.Current.MainWindow;
            //需要执行代码
            args.Closed = (object sender, WindowClosedEventArgs e) =>
            {
                if (e.DialogResult == true)
                {
                    flag = true;//点击yes
                }

            };
            args.WindowStyle = Application.Current.Resources["CustomizedWindowStyle"] as Style;
            args.ContentStyle = Application.Current.Resources["ContaisCheckBoxContentStyle"] as Style;
            args.Owner = Application.Current.MainWindow;
            RadWindow.Confirm(args);

            return flag;
        }
        /// <summary>
        /// 生成覆盖选项的ConfirmUI信息弹窗
        /// </summary>
        /// <param name="content">提示</param>
        /// <param name="header">页头提示</param>
        protected bool PopupCoverConfirmDialog(string content, string header = "信息")
        {
            bool flag = false;

            // Same as PopupContainsCheckboxConfirmDialog except for the content style,
            // CoverAndNotCoverContentStyle.
            DialogParameters args = new DialogParameters();
            args.Header = header;
            args.Content = content;
            args.DefaultFocusedButton = ResponseButton.Accept;
            args.DialogStartupLocation = WindowStartupLocation.CenterOwner;
            args.Owner = Application.Current.MainWindow;
            //需要执行代码
            args.Closed = (object sender, WindowClosedEventArgs e) =>
            {
                if (e.DialogResult == true)
                {
                    flag = true;//点击yes
                }

            };
            args.WindowStyle = Application.Current.Resources["CustomizedWindowStyle"] as Style;
            args.ContentStyle = Application.Current.Resources["CoverAndNotCoverContentStyle"] as Style;
            args.Owner = Application.Current.MainWindow;
            RadWindow.Confirm(args);

            return flag;
        }
        /// <summary>
        /// 显示异常弹窗
        /// </summary>
        /// <param name="msg">异常信息</param>
        public static void ThrowExceptionDialog(string msg)
        {
            // Invoke blocks the calling thread until the alert call has run on the UI thread, and
            // from the UI thread it runs directly. The header is the translated error text.
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                RadWindow.Alert(new DialogParameters
                {
                    Header = _("错误"),
                    Content = msg,
                    Owner = Application.Current.MainWindow,
                    WindowStyle = Application.Current.Resources["CustomizedWindowStyle"] as Style,
                    ContentStyle = Application.Current.Resources["AlertContentStyle"] as Style
                });
            });
        }
        #endregion
    }
}
