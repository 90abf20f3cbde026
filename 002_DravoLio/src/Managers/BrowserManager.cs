/*
 * Manages embedded terminal tabs, each pairing a hidden native console process with a CefSharp
 * browser that loads a local console page given that console's port. AddBrowser starts the console
 * through ConsoleDLL.dll, builds the browser, and registers two objects the page's JavaScript can
 * call. CefsharpObj forwards keys and scrolling to the console window, replays setup commands and
 * turns command results into MvvmLight messages; ThemeObject supplies colors. The dictionary of
 * TerminalInfo entries is the only shared state, and CloseBrowser, ChangeKey and CleanTerminals
 * all act on the console window handle stored there.
 */
using CefSharp;
using CefSharp.Wpf;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using DravoLio.Utilities.Handlers;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;

namespace DravoLio.Managers
{
    public class BrowserManager
    {
        /// <summary>
        /// Maps a caller-chosen terminal key to its browser, its console window handle and the GUID
        /// the console was first titled with.
        /// </summary>
        private Dictionary<string, TerminalInfo> _browserDic;

        /// <summary>
        /// Starts a console process titled windowTitle in workDirectory and returns its window
        /// handle; CreateBgCmd treats IntPtr.Zero as failure.
        /// </summary>
        [DllImport(@"ConsoleDLL.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr createShellProcess(string windowTitle, string workDirectory, bool isHide);

        /// <summary>
        /// Finds the port of a console by its window title; AddBrowser treats zero or less as
        /// failure.
        /// </summary>
        [DllImport(@"ConsoleDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int getConsolePort(string windowTitle);

        [DllImport(@"ConsoleDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool resetConsoleTitle(IntPtr windowHandle, string newTitle);

        [DllImport(@"ConsoleDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool closeConsole(IntPtr windowHandle);

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hwnd, IntPtr proccess);

        [DllImport("user32.dll")]
        private static extern IntPtr GetKeyboardLayout(uint thread);

        /// <summary>
        /// Used by CefsharpObj to queue key and scroll messages to the console window without
        /// waiting for them to be handled.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern int PostMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        [DllImport("User32.dll")]
        public static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);

        [DllImport("User32.dll")]
        public static extern IntPtr SetFocus(IntPtr hWnd);

        /// <summary>
        /// Used with a brief Topmost toggle to bring the main application window to the front.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        private static Logger _logger = LogManager.GetCurrentClassLogger();


        /// <summary>
        /// Registered for the terminal page's JavaScript as "CefsharpObj", so its public methods
        /// are called from the page. It keeps the console window handle for input forwarding, the
        /// main window handle for refocusing, the setup commands to replay, and the last submitted
        /// command. setLastCommand writes that command and handleCommandComplete reads it to choose
        /// which refresh messages to send.
        /// </summary>
        class CefsharpObj
        {
            /// <summary>
            /// Starts empty, so none of the prefix checks in handleCommandComplete match before the
            /// first command.
            /// </summary>
            private string _lastCmd;
            private IntPtr _windowHandle;
            private IntPtr _appHandle;
            private List<string> _cmdList;
            private ChromiumWebBrowser _browser;
            private string currentInputInfoName;
            public CefsharpObj(IntPtr windowHandle, IntPtr appHandle, List<string> cmdList, ChromiumWebBrowser browser)
            {
                _lastCmd = "";
                _windowHandle = windowHandle;
                _appHandle = appHandle;
                _cmdList = cmdList;
                _browser = browser;
            }
            /// <summary>
            /// Posts WM_KEYDOWN (0x100) with the page's key code as the virtual-key code; lParam 0
            /// carries no repeat count or scan code.
            /// </summary>
            public void keyEventHandler(int keyCode)
            {
                BrowserManager.PostMessage(_windowHandle, 0x100, keyCode, 0);
            }
            /// <summary>
            /// Turns a wheel delta into one WM_VSCROLL (0x115) step. A negative delta sends
            /// SB_LINEDOWN (1), and zero or positive sends SB_LINEUP (0); for example, delta -120
            /// scrolls one line down.
            /// </summary>
            public void mouseWheelHandler(int delta)
            {
                if (delta < 0)
                    BrowserManager.PostMessage(_windowHandle, 0x115, 1, 0);
                else
                    BrowserManager.PostMessage(_windowHandle, 0x115, 0, 0);
            }
            public void showLog(string log)
            {

            }
            /// <summary>
            /// Replays the setup commands on a worker thread through the page's callTerminal
            /// function. Each call is awaited before the next, so the PATH, WFN and NMCTL lines run
            /// in list order.
            /// </summary>
            public void initSetting()
            {
                Task.Run(async () =>
                {
                    foreach (var cmd in _cmdList)
                    {
                        // The command is spliced into a single-quoted JavaScript string, where a
                        // lone backslash would start an escape sequence; C:\wfn\wfn.bat becomes
                        // C:\\wfn\\wfn.bat in the script text.
                        string cmdCopy = cmd.Replace(@"\", @"\\");
                        await _browser.EvaluateScriptAsync("callTerminal('" + cmdCopy + "')");
                    }
                });
            }
            /// <summary>
            /// Sends a "DeleteTerminal" notification carrying this browser so listeners can remove
            /// the tab.
            /// </summary>
            public void handleServerClose()
            {
                Messenger.Default.Send<NotificationMessage<ChromiumWebBrowser>>(new NotificationMessage<ChromiumWebBrowser>(this, _browser, "DeleteTerminal"));
            }
            /// <summary>
            /// Called from the page with the submitted command and run on the UI thread through
            /// Invoke. Setting Topmost and calling SetForegroundWindow brings the main window
            /// forward, an "ExecuteTime" message carries the current time, and the command is
            /// stored for handleCommandComplete. Topmost is cleared again so the window does not
            /// stay above others.
            /// </summary>
            public void setLastCommand(string cmd)
            {
                bool hasUIDown = false;
                DispatcherHelper.UIDispatcher.Invoke(() =>
                {
                    Application.Current.MainWindow.Topmost = true;
                    BrowserManager.SetForegroundWindow(_appHandle);
                    Messenger.Default.Send<NotificationMessage<DateTime>>(new NotificationMessage<DateTime>(this, DateTime.Now, "ExecuteTime"));
                    _lastCmd = cmd;
                    Application.Current.MainWindow.Topmost = false;
                    hasUIDown = true;
                });
                while (!hasUIDown);
            }
            /// <summary>
            /// Refocuses the main window only when currentInputInfoName is set and differs from
            /// "en-US"; otherwise it does nothing.
            /// </summary>
            public void noticeNoCommand()
            {
                bool hasUIDown = false;
                if (currentInputInfoName != null && currentInputInfoName != "en-US")
                {
                    DispatcherHelper.UIDispatcher.Invoke(() =>
                    {
                        Application.Current.MainWindow.Topmost = true;
                        BrowserManager.SetForegroundWindow(_appHandle);
                        Application.Current.MainWindow.Topmost = false;
                        hasUIDown = true;
                    });
                    while (!hasUIDown);
                }
            }
            /// <summary>
            /// Runs on a worker thread and picks messages from the prefix of the last command and
            /// the text of its output. Exceptions are only logged, so a failure here sends no
            /// message and nothing reaches the page.
            /// </summary>
            public void handleCommandComplete(string stdout)
            {
                Task.Run(() =>
                {
                    try
                    {
                        // For "nmgo", output containing "ERROR" or "Error" counts as failure:
                        // "RefreshLstFile" gets the command with "ERROR" appended and no plot is
                        // requested. Otherwise "RefreshLstFile" and "WFNCtlPlot" both get the
                        // plain command.
                        if (_lastCmd.StartsWith("nmgo"))
                        {
                            if (stdout.Contains("ERROR") || stdout.Contains("Error") || stdout.Contains("Error=NM-TRAN_Execution"))
                            {
                                // This changes the stored command itself, so a later completion
                                // for the same command sees the suffix.
                                _lastCmd += "ERROR";
                                Messenger.Default.Send<NotificationMessage<string>>(new NotificationMessage<string>(this, _lastCmd, "RefreshLstFile"));
                            }
                            else
                            {
                                Messenger.Default.Send<NotificationMessage<string>>(new NotificationMessage<string>(this, _lastCmd, "RefreshLstFile"));
                                Messenger.Default.Send<NotificationMessage<string>>(new NotificationMessage<string>(this, _lastCmd, "WFNCtlPlot"));
                            }
                        }
                        // A help request ends in "-h" or "-help" and produces no plot, and neither
                        // does output reporting that something "not exists".
                        if (_lastCmd.StartsWith("vpc")
                            && !_lastCmd.EndsWith("-h")
                            && !_lastCmd.EndsWith("-help")
                            && !stdout.Contains("not exists"))            //exist check diagnostic
                        {
                            Messenger.Default.Send<NotificationMessage<string>>(new NotificationMessage<string>(this, _lastCmd, "CreateVpcPlot"));
                        }
                        // Works like the "nmgo" case, but only uppercase "ERROR" counts as failure
                        // and the chart message is "PsNCtlPlot". In project mode
                        // "RefreshRunRecord" is sent whether the run failed or not.
                        if (_lastCmd.StartsWith("execute") && !_lastCmd.EndsWith("-h") && !_lastCmd.EndsWith("-help"))
                        {
                            if (stdout.Contains("ERROR"))
                            {
                                _lastCmd += "ERROR";
                                Messenger.Default.Send<NotificationMessage<string>>(new NotificationMessage<string>(this, _lastCmd, "RefreshLstFile"));
                            }
                            else
                            {
                                Messenger.Default.Send<NotificationMessage<string>>(new NotificationMessage<string>(this, _lastCmd, "RefreshLstFile"));       //refresh result folder
                                Messenger.Default.Send<NotificationMessage<string>>(new NotificationMessage<string>(this, _lastCmd, "PsNCtlPlot"));           //refresh ctl chart
                            }
                            if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
                                Messenger.Default.Send<NotificationMessage<string>>(new NotificationMessage<string>(this, _lastCmd, "RefreshRunRecord"));        //refresh run record
                        }
                        // "bootstrap" runs only refresh the result list; the output is not checked
                        // for errors.
                        if (_lastCmd.StartsWith("bootstrap") &&
                            (!_lastCmd.EndsWith("-h") && !_lastCmd.EndsWith("-help")))
                        {
                            Messenger.Default.Send<NotificationMessage<string>>(new NotificationMessage<string>(this, _lastCmd, "RefreshLstFile"));
                        }
                    } catch(Exception ex)
                    {
                        _logger.Error(ex.Message);
                    }
                });
            }
        }
        /// <summary>
        /// Registered as "CefSharpTheme"; the page reads terminal colors and a scrollbar CSS string
        /// through these getters.
        /// </summary>
        class ThemeObject
        {
            private string foreground;
            private string background;
            private string cursor;
            private string customScrollTheme;
            public ThemeObject(string _foreground, string _background, string _cursor, string _customScrollTheme)
            {
                foreground = _foreground;
                background = _background;
                cursor = _cursor;
                customScrollTheme = _customScrollTheme;
            }
            public string getForeground()
            {
                return foreground;
            }
            public string getBackground()
            {
                return background;
            }
            public string getCursor()
            {
                return cursor;
            }
            public string getCustomScrollTheme()
            {
                return customScrollTheme;
            }
        }
        public struct TerminalInfo
        {
            public ChromiumWebBrowser browser;
            public IntPtr windowHandle;
            public string UUid;
        }
        public BrowserManager()
        {
            _browserDic = new Dictionary<string, TerminalInfo>();
        }
        /// <summary>
        /// Starts a hidden console named by title, then finds its port by that same title, so the
        /// title must be unique; AddBrowser passes a fresh GUID. Returns 0, with handle
        /// IntPtr.Zero, when the process could not be created.
        /// </summary>
        private int CreateBgCmd(string title, string workDirectory, out IntPtr handle)
        {
            int port = 0;
            handle = IntPtr.Zero;
            handle = createShellProcess(title, workDirectory, true);
            if (handle != IntPtr.Zero)
                port = getConsolePort(title);
            return port;
        }
        /// <summary>
        /// Creates a terminal for key unless one exists. It returns true both when a terminal is
        /// created and when the key is already present. It returns false only when the console port
        /// is zero or less, and then no entry is added.
        /// </summary>
        public bool AddBrowser(string key)
        {
            if (!_browserDic.ContainsKey(key))
            {
                IntPtr windowHandle;
                string uUid = Guid.NewGuid().ToString();
                string workDirectory = string.Empty;
                // The console starts in the project folder in project mode and in the default
                // working directory otherwise.
                if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
                    workDirectory = EnvironmentManager.ProjectWorkingDirectory;
                else
                    workDirectory = EnvironmentManager.GetDefaultWorkingDirecotry();
                int port = CreateBgCmd(uUid, workDirectory, out windowHandle);
                if (port <= 0)
                    return false;
                ChromiumWebBrowser browser = new ChromiumWebBrowser();
                browser.MenuHandler = new CustomMenuHandler();
                // The console port goes to the page in the query string; port 4100 gives
                // "...console.html?port=4100".
                browser.Address = AppDomain.CurrentDomain.BaseDirectory + "Views\\Web\\Terminal\\console.html?port=" + port;
                List<string> cmdList = new List<string>();
                // Setup commands are built in order: PsN PATH prefix, WFN batch file, then the
                // NMCTL variable. initSetting replays them.
                if (EnvironmentManager.DravolioEnvironment.PsnEnabled)
                {
                    string psnDirectory = EnvironmentManager.DravolioEnvironment.PsnDirectory;
                    DirectoryInfo directoryInfo = new DirectoryInfo(psnDirectory);
                    // With PsnDirectory C:\psn\bin, the parent is C:\psn and the command becomes
                    // "path C:\psn\site\bin;C:\psn\bin;%path%;", putting both folders ahead of the
                    // existing PATH.
                    string siteBinPath = directoryInfo.Parent.FullName + "\\site\\bin;";
                    string psnCmd = "path " + siteBinPath + psnDirectory + ";%path%;";
                    cmdList.Add(psnCmd);
                }
                if (EnvironmentManager.DravolioEnvironment.WfnEnabled)
                {
                    string wfnCmd = EnvironmentManager.DravolioEnvironment.WfnDirectory + "\\wfn.bat";
                    cmdList.Add(wfnCmd);
                }
                // NMCTL is set for every terminal, even when WFN is disabled.
                string cmdCopy = "set NMCTL=" + EnvironmentManager.DravolioEnvironment.WfnScriptSuffix;
                cmdList.Add(cmdCopy);
                // Registered with isAsync false, so the page calls the object synchronously. The
                // main window handle is read at this moment, which means the main window needs an
                // HWND before any terminal is added.
                browser.JavascriptObjectRepository.Register("CefsharpObj", new CefsharpObj(windowHandle, new WindowInteropHelper(Application.Current.MainWindow).Handle, cmdList, browser), false);

                // Dark theme uses light text on a dark background with a dark scrollbar thumb; the
                // light theme reverses the text and background colors.
                if (EnvironmentManager.DravolioEnvironment.CurrrentTheme == Theme.Dark)
                {
                    string bgTheme = "::-webkit-scrollbar{ width: 8px; height: 8px;}::-webkit-scrollbar-thumb:vertical{height: 5px;background-color: #434346;}";
                    browser.JavascriptObjectRepository.Register("CefSharpTheme", new ThemeObject("#F1F1F1", "#252526", "#F1F1F1", bgTheme), false);
                }
                else
                {
                    string bgTheme = "::-webkit-scrollbar{ width: 8px; height: 8px;}::-webkit-scrollbar-thumb:vertical{height: 5px;background-color: #DBDDE6;}";
                    browser.JavascriptObjectRepository.Register("CefSharpTheme", new ThemeObject("#1E1E1E", "#FFFFFF", "#1E1E1E", bgTheme), false);
                }
                TerminalInfo bInfo;
                bInfo.browser = browser;
                bInfo.windowHandle = windowHandle;
                bInfo.UUid = uUid;
                _browserDic.Add(key, bInfo);
            }
            return true;
        }
        /// <summary>
        /// Closes the console, force-closes the browser and drops the entry. If the stored browser
        /// is null, the console is closed but the entry remains.
        /// </summary>
        public void CloseBrowser(string key)
        {
            if (_browserDic.ContainsKey(key))
            {
                closeConsole(_browserDic[key].windowHandle);
                ChromiumWebBrowser browser = _browserDic[key].browser;
                if (browser != null)
                {
                    // The true argument forces the close without running the page's onbeforeunload
                    // handlers.
                    browser.GetBrowser().CloseBrowser(true);
                    _browserDic.Remove(key);
                }
            }
        }
        /// <summary>
        /// Throws KeyNotFoundException for an unknown key.
        /// </summary>
        public ChromiumWebBrowser GetBrowser(string key)
        {
            return _browserDic[key].browser;
        }
        /// <summary>
        /// Finds the key by browser reference; returns "" when no entry matches.
        /// </summary>
        public string GetKeyByBrowser(ChromiumWebBrowser browser)
        {
            string key = "";
            foreach (string k in _browserDic.Keys)
            {
                if (_browserDic[k].browser == browser)
                {
                    key = k;
                    break;
                }
            }
            return key;
        }

        /// <summary>
        /// Moves the entry to a new key and retitles its console to that key. before must exist and
        /// after must not already be a key.
        /// </summary>
        public void ChangeKey(string before, string after)
        {
            TerminalInfo bInfo = _browserDic[before];
            _browserDic.Remove(before);
            _browserDic.Add(after, bInfo);
            resetConsoleTitle(bInfo.windowHandle, after);
        }
        /// <summary>
        /// Closes every console window but leaves the browsers and dictionary entries in place.
        /// </summary>
        public void CleanTerminals()
        {
            foreach (var browser in _browserDic)
            {
                closeConsole(browser.Value.windowHandle);
            }
        }
    }
}
