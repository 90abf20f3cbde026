/*
 * Manages a set of browser-hosted terminals that are shown in a dock panel and picked from a combo
 * box. Each terminal is a BrowserManager entry keyed "Terminal N", and _panes holds those keys;
 * deletes and ends renumber the keys so they stay Terminal 1 through Terminal N. Toolbar commands
 * pass the toolbar so its controls can be found by name. Messenger notifications deliver command
 * text to the selected terminal through ITerminalService and ask for browsers to be removed.
 * _currentKey names the terminal that receives that text.
 */
using CefSharp.Wpf;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using DravoLio.Managers;
using DravoLio.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace DravoLio.ViewModels
{
    /// <summary>
    /// ViewModel for UI DockPanel Component
    /// </summary>
    public class TerminalViewModel : ViewModelBase
    {
        private readonly ITerminalService _terminalService;
        /// <summary>
        /// Toolbar remembered from the last add that had a sender; the browser-removal message
        /// handler looks up the combo box through it.
        /// </summary>
        private RadToolBar _radToolBar;
        private DockPanel _terminalDockPanel;
        /// <summary>
        /// Key of the terminal that receives forwarded command text. It is refreshed from the combo
        /// box selection after each add, delete, end or switch, and stays null until the first add
        /// with a toolbar.
        /// </summary>
        private string _currentKey;
        private int _termiandIndex = 1;
        /// <summary>
        /// Keys of the open terminals, exposed through Panes for the combo box.
        /// </summary>
        private ObservableCollection<string> _panes;
        private BrowserManager _browserManager;
        private string _terminalAddress;
        private bool _terminalPaneSelected;
        public RelayCommand<object> AddTerminalCommand { get; set; }
        public RelayCommand<object> DeleteTerminalCommand { get; set; }
        public RelayCommand<object> ChangeTerminalCommand { get; set; }
        public RelayCommand<object> EndTerminalCommand { get; set; }
        public BrowserManager BrowserManager { get { return _browserManager; } }
        public bool TerminalPaneSelected
        {
            get { return _terminalPaneSelected; }
            set
            {
                if (_terminalPaneSelected != value)
                {
                    _terminalPaneSelected = value;
                    OnPropertyChanged("TerminalPaneSelected");
                }
            }
        }
        public TerminalViewModel(ITerminalService terminalService)
        {
            _terminalService = terminalService;
            _browserManager = new BrowserManager();
            _panes = new ObservableCollection<string>();
            LoadCommands();
            // One handler overload per payload type. Strings carry terminal command text, a
            // DockPanel arrives with TerminalInit, and browsers arrive to be deleted or ended.
            Messenger.Default.Register<NotificationMessage<string>>(this, NotificationMessageReceived);
            Messenger.Default.Register<NotificationMessage<DockPanel>>(this, NotificationMessageReceived);
            Messenger.Default.Register<NotificationMessage<ChromiumWebBrowser>>(this, NotificationMessageReceived);
        }

        private void StartNewTerminalHandler(object sender)
        {
            // The body is marshalled back to the UI thread with Invoke, so all collection and
            // control updates below run on the dispatcher while the command itself returns at
            // once.
            Task.Run(() =>
            {
                DispatcherHelper.UIDispatcher.Invoke(() =>
                {
                    // The name follows the current count: with two panes the new key is "Terminal
                    // 3". This depends on ChangePanesKey keeping the names contiguous so the key
                    // is free. If AddBrowser refuses the key, nothing else changes.
                    string key = "Terminal " + (_panes.Count + 1);
                    if (!_browserManager.AddBrowser(key))
                    {
                        return;
                    }
                    _panes.Add(key);
                    if (sender != null)
                    {
                        RadToolBar tBar = sender as RadToolBar;
                        _radToolBar = tBar;
                        RadComboBox comboBoxTerminalList = tBar.FindName("TerminalList") as RadComboBox;
                        DockPanel terminalDockPanel = tBar.FindName("terminalDockPanel") as DockPanel;
                        var addButton = tBar.FindName("AddTerminal") as RadButton;
                        // The add button is disabled for 1.5 seconds and re-enabled from a
                        // background wait, so repeated clicks cannot start terminals in quick
                        // succession.
                        addButton.IsEnabled = false;
                        Task.Run(() =>
                        {
                            Thread.Sleep(1500);
                            DispatcherHelper.UIDispatcher.Invoke(() =>
                            {
                                addButton.IsEnabled = true;
                            });

                        });
                        comboBoxTerminalList.SelectedItem = key;

                        // The new browser is put in the panel only when the panel is empty, as for
                        // the first terminal. Otherwise this method leaves the panel's content as
                        // it is and only moves the combo box selection.
                        if (terminalDockPanel.Children.Count == 0)
                        {
                            var container = _browserManager.GetBrowser(key);
                            terminalDockPanel.Children.Add(container);
                        }
                        _currentKey = comboBoxTerminalList.SelectedItem as string;
                    }
                    _termiandIndex += 1;
                });
            });
        }
        /// <summary>
        /// 重新为生成的Terminal绘制名称（结尾编号拓展）
        /// 例如：
        /// Terminal1，Terminal2，Terminal3，Terminal4
        /// 此时删除Terminal3，修改为
        /// Terminal1，Terminal2，Terminal3
        /// </summary>
        private void ChangePanesKey()
        {
            // Pairs each key with the name its position should carry and renames only the
            // mismatches. For example, after Terminal 1 is deleted from [Terminal 1, Terminal 2,
            // Terminal 3], the list [Terminal 2, Terminal 3] maps Terminal 2 to Terminal 1 and
            // Terminal 3 to Terminal 2.
            int i = 1;
            Dictionary<string, string> d = new Dictionary<string, string>();
            foreach (string terminalName in _panes)
            {
                string newKey = "Terminal " + i;
                if (terminalName != newKey)
                {
                    d.Add(terminalName, newKey);
                }
                i++;
            }
            // All old keys are removed before any new key is added, so a name that is both old and
            // new (Terminal 2 above) is never in the list twice. Renamed keys end up at the end of
            // the collection.
            foreach (KeyValuePair<string, string> kvp in d)
            {
                _panes.Remove(kvp.Key);
            }
            foreach (KeyValuePair<string, string> kvp in d)
            {
                _panes.Add(kvp.Value);
                // BrowserManager's keys are renamed in step so that GetBrowser finds each browser
                // under its new pane name.
                _browserManager.ChangeKey(kvp.Key, kvp.Value);
            }
        }

        private void DeleteTerminalHandler(object sender)
        {
            RadToolBar tBar = sender as RadToolBar;
            RadComboBox comboBoxTerminalList = tBar.FindName("TerminalList") as RadComboBox;
            string deleteKey = comboBoxTerminalList.SelectedItem as string;
            int selectedIndex = comboBoxTerminalList.SelectedIndex;
            // With only one terminal listed, the delete still closes it and then starts a new one
            // through StartNewTerminalHandler with the same toolbar, so a terminal stays open.
            if (comboBoxTerminalList.Items.Count < 2)
            {
                _browserManager.CloseBrowser(deleteKey);
                _panes.Remove(deleteKey);
                ChangePanesKey();
                StartNewTerminalHandler(sender);

                return;
            }
            _browserManager.CloseBrowser(deleteKey);
            _panes.Remove(deleteKey);
            ChangePanesKey();
            // The selection stays at the same position, which now holds the following terminal,
            // unless the last entry was deleted. For example, with three terminals and index 2
            // deleted, the count drops to 2 and index 1 is selected.
            if (selectedIndex == _panes.Count)
            {
                comboBoxTerminalList.SelectedIndex = selectedIndex - 1;
            }
            else
            {
                comboBoxTerminalList.SelectedIndex = selectedIndex;
            }
            _currentKey = comboBoxTerminalList.SelectedItem as string;
        }

        // 结束Terminal进程
        private async void EndTerminalHandler(object sender)
        {
            RadToolBar tBar = sender as RadToolBar;
            RadComboBox comboBoxTerminalList = tBar.FindName("TerminalList") as RadComboBox;
            string key = comboBoxTerminalList.SelectedItem as string;
            var browserEndTerminal = _browserManager.GetBrowser(key);
            // Sends the browser out by message; NotificationMessageReceived ends its console and
            // removes the pane as for "DeleteTerminal".
            Messenger.Default.Send(new NotificationMessage<ChromiumWebBrowser>(this, browserEndTerminal, "EndTerminalServices"));

            // Messenger.Send calls the recipients before it returns, and their dispatcher Invoke
            // runs directly on the UI thread. By now the removal has already moved the selection,
            // so this reads the terminal that is now selected.
            _currentKey = comboBoxTerminalList.SelectedItem as string;
        }

        private void ChangeTerminalHandler(object sender)
        {
            FrameworkElement terminalToolBar = sender as RadToolBar;
            DockPanel terminalDockPanel = terminalToolBar.FindName("terminalDockPanel") as DockPanel;
            RadComboBox comboBoxTerminalList = terminalToolBar.FindName("TerminalList") as RadComboBox;
            // A null selection leaves both the panel and _currentKey unchanged.
            if (comboBoxTerminalList.SelectedItem == null)
            {
                return;
            }
            var containerWindow = _browserManager.GetBrowser(comboBoxTerminalList.SelectedItem as string);
            // The panel is cleared and shows only the selected browser; if no browser is found for
            // the key, the panel stays as it was but _currentKey still moves.
            if (terminalDockPanel != null && containerWindow != null)
            {
                terminalDockPanel.Children.Clear();
                terminalDockPanel.Children.Add(containerWindow);
            }
            _currentKey = comboBoxTerminalList.SelectedItem as string;
        }

        private void LoadCommands()
        {
            ChangeTerminalCommand = new RelayCommand<object>(ChangeTerminalHandler);
            AddTerminalCommand = new RelayCommand<object>(StartNewTerminalHandler);
            DeleteTerminalCommand = new RelayCommand<object>(DeleteTerminalHandler);
            EndTerminalCommand = new RelayCommand<object>(EndTerminalHandler);
        }

        public ObservableCollection<string> Panes
        {
            get { return _panes; }
            set
            {
                if (_panes != value)
                {
                    _panes = value;
                    OnPropertyChanged("Panes");
                }
            }
        }
        public string TerminalAddress
        {
            get
            {
                // Null and empty both read as String.Empty, so bindings never receive null.
                return String.IsNullOrEmpty(_terminalAddress) ? String.Empty : _terminalAddress;
            }
            set
            {
                if (_terminalAddress != value)
                {
                    _terminalAddress = value;
                    OnPropertyChanged("TerminalAddress");
                }
            }
        }
        private void NotificationMessageReceived(NotificationMessage<string> msg)
        {
            if (msg.Notification == "WfnExecute" || msg.Notification == "PsnExecute" || msg.Notification == "SetCurrentDiretory" || msg.Notification == "CopyModelExecute" || msg.Notification == "SetEnvironmentVariable" || msg.Notification == "RExecute")
            {
                // Command text that arrives before any terminal is selected is dropped, not
                // queued.
                if (_currentKey == null)
                {
                    return;
                }
                _terminalService.CallTerminalHandlerAsync(_browserManager.GetBrowser(_currentKey), msg.Content);


            }
        }
        private void NotificationMessageReceived(NotificationMessage<DockPanel> msg)
        {
            if (msg.Notification == "TerminalInit")
            {
                _terminalDockPanel = msg.Content;
            }
        }
        private void NotificationMessageReceived(NotificationMessage<ChromiumWebBrowser> msg)
        {
            if (msg.Notification == "DeleteTerminal" || msg.Notification == "EndTerminalServices")
            {
                // Runs on the UI thread and needs _radToolBar to have been set by an earlier add
                // with a toolbar. The steps mirror DeleteTerminalHandler, except that the key is
                // looked up from the browser instead of read from the selection.
                DispatcherHelper.UIDispatcher.Invoke(() =>
                {
                    ChromiumWebBrowser browserToDelete = msg.Content;
                    string deleteKey = _browserManager.GetKeyByBrowser(browserToDelete);
                    RadComboBox comboBoxTerminalList = _radToolBar.FindName("TerminalList") as RadComboBox;
                    int selectedIndex = comboBoxTerminalList.SelectedIndex;
                    if (comboBoxTerminalList.Items.Count < 2)
                    {
                        _browserManager.CloseBrowser(deleteKey);
                        _panes.Remove(deleteKey);
                        ChangePanesKey();
                        StartNewTerminalHandler(_radToolBar);

                        return;
                    }
                    _browserManager.CloseBrowser(deleteKey);
                    _panes.Remove(deleteKey);
                    ChangePanesKey();
                    if (selectedIndex == _panes.Count)
                    {
                        comboBoxTerminalList.SelectedIndex = selectedIndex - 1;
                    }
                    else
                    {
                        comboBoxTerminalList.SelectedIndex = selectedIndex;
                    }
                    _currentKey = comboBoxTerminalList.SelectedItem as string;
                });
            }
        }
    }

}
