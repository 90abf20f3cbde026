/*
 * Backs an R script editor tab whose text lives in a ChromiumWebBrowser. Commands receive that
 * browser as their parameter and call JavaScript functions in its main frame to edit, read or
 * format the text. Saving reads the text through get(), writes it as UTF-8 to the chosen path and
 * keeps a copy in CurrentFileContent. Later text-change notifications compare the editor text with
 * that copy and mark the tab with a trailing " *". Running a script first checks that the file has
 * a path, has no pending changes and lies in the working directory, then sends an R source() call
 * with the "RExecute" notification. CurrentFileIsSaved is true while the tab holds unsaved edits
 * and is reset to false after a save.
 */
using System;
using System.Windows;
using System.Text;
using System.IO;
using System.Linq;
using System.Timers;
using System.Threading.Tasks;

using Telerik.Windows.Controls;
using CefSharp;
using CefSharp.Wpf;
using Microsoft.Win32;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using CodeEditorResources = DravoLio.Startup.Localization.Languages.CodeEditor.Resources;
using CommonResources = DravoLio.Startup.Localization.Languages.Common.Resources;
using DravoLio.Managers;
using DravoLio.Utilities.Helpers;


namespace DravoLio.ViewModels
{
    /// <summary>
    /// View model for one editor tab. Its name, path, pane and pending-change flag describe that
    /// tab alone, while it changes the working directory through GlobalOptions and talks to other
    /// parts through Messenger.Default.
    /// </summary>
    public class RCodeEditorViewModel : ViewModelBase
    {
        /// <summary>
        /// Cached editor page address, filled lazily from Editor.GetRAddress() by the property
        /// getter.
        /// </summary>
        private string _codeEditorAddress;
        /// <summary>
        /// Docking pane that shows this tab; its Header mirrors CurrentFileName, including the " *"
        /// marker.
        /// </summary>
        private RadPane _currentPane;
        /// <summary>
        /// Display name. A trailing " *" marks unsaved edits and is stripped before saving or
        /// naming files.
        /// </summary>
        private string _currentFileName;
        /// <summary>
        /// Full path of the file on disk; empty is treated as null, which means the tab has no file
        /// yet.
        /// </summary>
        private string _currentFilePath;
        /// <summary>
        /// True while the editor text differs from the last saved content; cleared after each save.
        /// </summary>
        private bool _currentFileIsSaved;

        public RCodeEditorViewModel()
        {
            InitCommands();
            // Registers this instance for string notifications; only those tagged "TextChanged"
            // are acted on.
            Messenger.Default.Register<NotificationMessage<string>>(this, NotificationMessageReceived);
        }


        #region Commands

        /// <summary>
        /// Every command expects the tab's ChromiumWebBrowser as its parameter, and the handlers
        /// cast it with as and then use it directly.
        /// </summary>
        public RelayCommand<object> SaveFileCommand { get; set; }
        public RelayCommand<object> TextChangedCommand { get; set; }
        public RelayCommand<object> UndoCommand { get; set; }
        public RelayCommand<object> RedoCommand { get; set; }
        public RelayCommand<object> CopyCommand { get; set; }
        public RelayCommand<object> CutCommand { get; set; }
        public RelayCommand<object> PasteCommand { get; set; }
        public RelayCommand<object> FindCommand { get; set; }
        public RelayCommand<object> CommentCommand { get; set; }

        public RelayCommand<object> FormatCodeCommand { get; set; }
        public RelayCommand<object> RunScriptCommand { get; set; }
        public RelayCommand<object> RunSelectionCommand { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// To store current file content after reading or saving.
        /// </summary>
        public string CurrentFileContent { get; set; }


        /// <summary>
        /// The address where the editor html page located.
        /// </summary>
        public string CodeEditorAddress
        {
            get
            {
                // Null and empty both trigger the lookup, so setting the property to an empty
                // string makes the next read fetch the address again.
                if (string.IsNullOrEmpty(_codeEditorAddress))
                {
                    _codeEditorAddress = Editor.GetRAddress();
                }
                return _codeEditorAddress;
            }

            set
            {
                // Each setter returns early on an equal value, so PropertyChanged is raised only
                // for real changes.
                if (_codeEditorAddress == value)
                {
                    return;
                }

                _codeEditorAddress = value;
                OnPropertyChanged("CodeEditorAddress");
            }
        }


        public RadPane CurrentPane
        {
            get { return _currentPane; }
            set
            {
                if (_currentPane == value)
                {
                    return;
                }

                _currentPane = value;
                OnPropertyChanged("CurrentPane");
            }
        }


        public string CurrentFileName
        {
            get
            {
                if (string.IsNullOrEmpty(_currentFileName))
                {
                    // A tab with no name gets one numbered from Input.MaxTabIndex. The name is
                    // cached, so the number is fixed at first read.
                    _currentFileName = "Untitled-" + Input.MaxTabIndex;
                }
                return _currentFileName;
            }

            set
            {
                if (_currentFileName == value)
                {
                    return;
                }

                _currentFileName = value;
                OnPropertyChanged("CurrentFileName");
            }
        }


        public string CurrentFilePath
        {
            get
            {
                // An empty path is normalized to null, so callers need only test for null to know
                // the tab has no file yet.
                if (string.IsNullOrEmpty(_currentFilePath))
                {
                    _currentFilePath = null;
                }
                return _currentFilePath;
            }

            set
            {
                if (_currentFilePath == value)
                {
                    return;
                }

                _currentFilePath = value;
                OnPropertyChanged("CurrentFilePath");
            }
        }


        public bool CurrentFileIsSaved
        {
            get
            {
                return _currentFileIsSaved;
            }

            set
            {
                if (_currentFileIsSaved == value)
                {
                    return;
                }

                _currentFileIsSaved = value;
                OnPropertyChanged("CurrentFileIsSaved");

                // Each real change is also copied to Content.SavedFlag, after listeners have been
                // notified.
                Content.SavedFlag = _currentFileIsSaved;
            }
        }



        #endregion

        /// <summary>
        /// For commands registration
        /// </summary>
        private void InitCommands()
        {
            // Only SaveFileHandler returns a Task, so it is wrapped in an async lambda;
            // ValidateCurrentFileExist awaits the same method directly.
            SaveFileCommand = new RelayCommand<object>(async x => await SaveFileHandler(x));
            TextChangedCommand = new RelayCommand<object>(TextChangedHandler);

            UndoCommand = new RelayCommand<object>(UndoHandler);
            RedoCommand = new RelayCommand<object>(RedoHandler);
            CopyCommand = new RelayCommand<object>(CopyHandler);
            CutCommand = new RelayCommand<object>(CutHandler);
            PasteCommand = new RelayCommand<object>(PasteHandler);
            FindCommand = new RelayCommand<object>(FindHandler);
            CommentCommand = new RelayCommand<object>(CommentHandler);

            FormatCodeCommand = new RelayCommand<object>(FormatCodeHandler);
            RunScriptCommand = new RelayCommand<object>(RunScriptHandler);
            RunSelectionCommand = new RelayCommand<object>(RunSelectionHandler);
        }


        #region Messenger

        private void NotificationMessageReceived(NotificationMessage<string> msg)
        {
            if (msg.Notification == "TextChanged")
            {
                // The message is cast to GenericMessage<string> to read its Content, the payload
                // that is forwarded to TextChangedHandler.
                TextChangedHandler(((GenericMessage<string>)msg).Content);
            }
        }

        #endregion


        #region Command Handlers

        /// <summary>
        /// Writes the editor text to CurrentFilePath and asks for a path first when the tab has
        /// none.
        /// </summary>
        public async Task SaveFileHandler(object args)
        {
            var encoding = Encoding.UTF8;
            var browser = args as ChromiumWebBrowser;
            // The view model is read from the browser's DataContext, so the name, path and flag
            // updated through vm belong to the tab that owns the browser.
            var vm = ((FrameworkElement)browser).DataContext as RCodeEditorViewModel;

            if (CurrentFilePath == null)
            {
                var saveFileDialog = DialogHelper.GetInstance().SaveFileDialog("R Files (*.r)|*.r");

                // The suggested name drops the marker: "script.r *" becomes "script.r " after
                // Replace and "script.r" after TrimEnd.
                saveFileDialog.FileName = CurrentFileName.Replace("*", "").TrimEnd();
                var result = saveFileDialog.ShowDialog();
                if (result == true)
                {
                    vm.CurrentFileName = Path.GetFileName(saveFileDialog.FileName);
                    vm.CurrentFilePath = saveFileDialog.FileName;
                }
                else
                {
                    // Cancelling the dialog clears the pending-change flag and leaves name, path
                    // and file untouched.
                    CurrentFileIsSaved = false;
                    return;
                }
            }
            else
            {
                // Files that already have a path are written with UTF-8, as a first save and Save
                // As are.
                encoding = Encoding.UTF8;
            }

            // Get current text content from editor and save it into file
            if (browser.CanExecuteJavascriptInMainFrame)
            {
                // get() returns the whole editor text. The same string becomes CurrentFileContent,
                // so later comparisons in CompareFileContent start from what was written.
                var evaResult = await browser.EvaluateScriptAsync("get()");
                var response = Convert.ToString(evaResult.Result);
                CurrentFileContent = response;
                FileHelper.WriteToTextFile(CurrentFilePath, response, encoding);
            }

            // These resets happen whether or not the write above ran.
            vm.CurrentFileIsSaved = false;
            CurrentFileName = CurrentFileName.Replace("*", "").TrimEnd();
            CurrentPane.Header = CurrentFileName;
        }



        /// <summary>
        /// Always asks for a new path, then writes the text the way SaveFileHandler does.
        /// Cancelling leaves name, path, flag and header unchanged. Being async void, it cannot be
        /// awaited by callers.
        /// </summary>
        public async void SaveAsFileHandler(object args)
        {
            var encoding = Encoding.UTF8;
            var browser = args as ChromiumWebBrowser;

            var saveFileDialog = DialogHelper.GetInstance().SaveFileDialog("R Files (*.r)|*.r");
            saveFileDialog.FileName = CurrentFileName.Replace("*", "").TrimEnd();
            var result = saveFileDialog.ShowDialog();

            if (result == true)
            {
                CurrentFileName = Path.GetFileName(saveFileDialog.FileName);
                CurrentFilePath = saveFileDialog.FileName;

                // Get current text content from editor and save it into file
                if (browser.CanExecuteJavascriptInMainFrame)
                {
                    var evaResult = await browser.EvaluateScriptAsync("get()");
                    var response = Convert.ToString(evaResult.Result);
                    CurrentFileContent = response;
                    FileHelper.WriteToTextFile(CurrentFilePath, response, encoding);
                }

                CurrentFileIsSaved = false;
                CurrentFileName = CurrentFileName.Replace("*", "").TrimEnd();
                CurrentPane.Header = CurrentFileName;
            }
        }



        /// <summary>
        /// Calls undo() in the editor page. When JavaScript cannot run in the main frame, the
        /// command does nothing; the handlers below follow the same pattern with their own
        /// functions.
        /// </summary>
        private async void UndoHandler(object args)
        {
            var browser = args as ChromiumWebBrowser;
            if (browser.CanExecuteJavascriptInMainFrame)
            {
                await browser.EvaluateScriptAsync("undo()");
            }
        }



        private async void RedoHandler(object args)
        {
            var browser = args as ChromiumWebBrowser;
            if (browser.CanExecuteJavascriptInMainFrame)
            {
                await browser.EvaluateScriptAsync("redo()");
            }
        }



        /// <summary>
        /// copy(), cut() and paste() act inside the page's editor, so clipboard handling is left to
        /// the script there.
        /// </summary>
        private async void CopyHandler(object args)
        {
            var browser = args as ChromiumWebBrowser;
            if (browser.CanExecuteJavascriptInMainFrame)
            {
                await browser.EvaluateScriptAsync("copy()");
            }
        }



        private async void CutHandler(object args)
        {
            var browser = args as ChromiumWebBrowser;
            if (browser.CanExecuteJavascriptInMainFrame)
            {
                await browser.EvaluateScriptAsync("cut()");
            }
        }



        private async void PasteHandler(object args)
        {
            var browser = args as ChromiumWebBrowser;
            if (browser.CanExecuteJavascriptInMainFrame)
            {
                await browser.EvaluateScriptAsync("paste()");
            }
        }



        private async void FindHandler(object args)
        {
            var browser = args as ChromiumWebBrowser;
            if (browser.CanExecuteJavascriptInMainFrame)
            {
                await browser.EvaluateScriptAsync("find()");
            }
        }


        /// <summary>
        /// Calls comment() in the page, which acts on the editor's current text or selection.
        /// </summary>
        private async void CommentHandler(object args)
        {
            var browser = args as ChromiumWebBrowser;
            if (browser.CanExecuteJavascriptInMainFrame)
            {
                await browser.EvaluateScriptAsync("comment()");
            }
        }


        /// <summary>
        /// Stores the confirm result in ConfirmDialogFlag. Only a DialogResult of true sets it;
        /// null or false clears it.
        /// </summary>
        private void OnConfirmClosed(object sender, WindowClosedEventArgs e)
        {
            var dialogResult = e.DialogResult;
            if (dialogResult is null || dialogResult != true)
            {
                ConfirmDialogFlag = false;
            }
            else
            {
                ConfirmDialogFlag = true;
            }
        }


        /// <summary>
        /// Returns false only when the user cancels the save dialog. A file with a path and no " *"
        /// passes straight through as true.
        /// </summary>
        private async Task<bool> ValidateCurrentFileExist(ChromiumWebBrowser browser)
        {
            var result = true;

            if (CurrentFilePath == null || CurrentFileName.Contains("*"))
            {
                var prompt = new DialogParameters
                {
                    Header = CommonResources.Warning,
                    Content = CodeEditorResources.SaveCurrentFileMessage,
                    OkButtonContent = CommonResources.OK,
                    Owner = Application.Current.MainWindow
                };

                // The alert comes before the save dialog and tells the user why saving is needed.
                OpenAlertDialog(prompt);

                var saveFileDialog = DialogHelper.GetInstance().SaveFileDialog("R Files (*.r)|*.r");

                // Unlike in SaveFileHandler, the suggested name is passed as is, marker included.
                saveFileDialog.FileName = CurrentFileName;
                var response = saveFileDialog.ShowDialog();
                if (response == true)
                {
                    // The path is set first, so SaveFileHandler finds it and writes without
                    // showing its own dialog.
                    CurrentFileName = Path.GetFileName(saveFileDialog.FileName);
                    CurrentFilePath = saveFileDialog.FileName;
                    // The save is awaited, so the file is written before the run goes on; a
                    // completed save leaves the tab clean.
                    await SaveFileHandler(browser);
                    CurrentFileIsSaved = false;
                    CurrentPane.Header = CurrentFileName;
                }
                else
                {
                    result = false;
                }
            }

            return result;
        }


        private bool ValidateCurrentFileIsSaved()
        {
            // Returns true to stop the run when the file still has no path or its name carries the
            // " *" marker, after showing the save warning.
            if (CurrentFilePath == null || CurrentFileName.Contains("*"))
            {
                var prompt = new DialogParameters
                {
                    Header = CommonResources.Warning,
                    Content = CodeEditorResources.SaveCurrentFileMessage,
                    OkButtonContent = CommonResources.OK,
                    Owner = Application.Current.MainWindow
                };

                OpenAlertDialog(prompt);

                return true;
            }

            return false;
        }


        /// <summary>
        /// Returns true to stop the run when the file's folder differs from
        /// GlobalOptions.DefaultWorkingDirectory and the user declines the switch. Returns false
        /// when the folders match or after a confirmed switch.
        /// </summary>
        private bool ValidateCurrentFileDirectory()
        {
            var directory = Path.GetDirectoryName(CurrentFilePath);

            if (!GlobalOptions.DefaultWorkingDirectory.Equals(directory))
            {
                var prompt = new DialogParameters
                {
                    Header = CommonResources.Warning,
                    Content = CodeEditorResources.SetWorkingDirectoryMessage,
                    OkButtonContent = CommonResources.OK,
                    CancelButtonContent = CommonResources.Cancel,
                    Owner = Application.Current.MainWindow,
                    Closed = OnValidateExecuteConfirmClosed
                };

                OpenConfirmDialog(prompt);

                // The flag is read right after OpenConfirmDialog returns, so the result relies on
                // OnValidateExecuteConfirmClosed having run by then.
                if (ConfirmDialogFlag)
                {
                    CurrentFileName = CurrentFileName.Replace("*", "").TrimEnd();
                    CurrentPane.Header = CurrentFileName;

                    Explorer.DefaultWorkingDirectory = directory;
                    GlobalOptions.DefaultWorkingDirectory = directory;

                    // Backslashes are doubled for the commands below: C:\work\r becomes
                    // C:\\work\\r.
                    var path = directory.Replace("\\", "\\\\");

                    // The drive part is cut at the colon position found in the application's base
                    // directory. With a base of C:\App\ that index is 1, so a path of D:\\work
                    // gives "D:;".
                    var driveCommand = path.Substring(0, AppDomain.CurrentDomain.BaseDirectory.IndexOf(':')) + ":;";
                    // The drive switch is sent before the cd command; both use the
                    // "SetCurrentDiretory" notification.
                    Messenger.Default.Send(new NotificationMessage<string>(this, driveCommand, "SetCurrentDiretory"));

                    var shellCommand = "cd " + path;
                    Messenger.Default.Send(new NotificationMessage<string>(this, shellCommand, "SetCurrentDiretory"));

                    // EnvironmentManager receives the escaped path, not the raw directory.
                    EnvironmentManager.UpdateDefaultWorkingDirecotry(path);

                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }



        /// <summary>
        /// Same rule as OnConfirmClosed, used as the Closed callback of the working-directory
        /// prompt.
        /// </summary>
        private void OnValidateExecuteConfirmClosed(object sender, WindowClosedEventArgs e)
        {
            var dialogResult = e.DialogResult;
            if (dialogResult is null || dialogResult != true)
            {
                ConfirmDialogFlag = false;
            }
            else
            {
                ConfirmDialogFlag = true;
            }
        }



        /// <summary>
        /// While the tab is already marked, no comparison runs and a KeyEventArgs argument is
        /// marked handled. Otherwise the text is compared with the saved copy; other argument
        /// types, such as the string from a TextChanged message, skip the handled step.
        /// </summary>
        private void TextChangedHandler(object args)
        {
            var evt = args as System.Windows.Input.KeyEventArgs;

            if (CurrentFileIsSaved)
            {
                if (evt != null)
                {
                    evt.Handled = true;
                }
            }
            else
            {
                CompareFileContent();
            }
        }

        /// <summary>
        /// Reads the text of the pane's editor, which is either a CodeEditor or an RCodeEditor
        /// view, and marks the tab when it differs from CurrentFileContent. A match leaves header
        /// and flag as they are.
        /// </summary>
        private async void CompareFileContent()
        {
            if (this.CurrentPane.Content is Views.CodeEditor)
            {
                var browser = (this.CurrentPane.Content as Views.CodeEditor).editorWebBrowser;
                if (browser.CanExecuteJavascriptInMainFrame)
                {
                    var result = await browser.EvaluateScriptAsync("get()");
                    var response = Convert.ToString(result.Result);

                    if (!response.Equals(CurrentFileContent))
                    {
                        // The header check keeps a single marker: "a.r" becomes "a.r *" once and
                        // stays so on later changes.
                        if (!CurrentPane.Header.ToString().Contains("*"))
                        {
                            CurrentPane.Header = CurrentPane.Header + " *";
                        }
                        // The name is copied from the header, so it carries the marker that the
                        // save and run checks look for.
                        CurrentFileName = Convert.ToString(CurrentPane.Header);
                        CurrentFileIsSaved = true;
                    }
                }
            }
            else if (this.CurrentPane.Content is Views.RCodeEditor)
            {
                var browser = (this.CurrentPane.Content as Views.RCodeEditor).editorWebBrowser;
                if (browser.CanExecuteJavascriptInMainFrame)
                {
                    var result = await browser.EvaluateScriptAsync("get()");
                    var response = Convert.ToString(result.Result);

                    if (!response.Equals(CurrentFileContent))
                    {
                        if (!CurrentPane.Header.ToString().Contains("*"))
                        {
                            CurrentPane.Header = CurrentPane.Header + " *";
                        }
                        CurrentFileName = Convert.ToString(CurrentPane.Header);
                        CurrentFileIsSaved = true;
                    }
                }
            }
        }


        /// <summary>
        /// Calls formatDocument() in the editor page; nothing happens when JavaScript cannot run.
        /// </summary>
        private async void FormatCodeHandler(object args)
        {
            var browser = args as ChromiumWebBrowser;
            if (browser.CanExecuteJavascriptInMainFrame)
            {
                await browser.EvaluateScriptAsync("formatDocument()");
            }
        }


        /// <summary>
        /// Runs the whole file. Each check in turn can stop the run, so only a file that has a
        /// path, carries no marker and lies in the working directory is sourced.
        /// </summary>
        private async void RunScriptHandler(object args)
        {
            var browser = args as ChromiumWebBrowser;
            if (!await ValidateCurrentFileExist(browser))
            {
                return;
            }

            if (ValidateCurrentFileIsSaved())
            {
                return;
            }

            if (ValidateCurrentFileDirectory())
            {
                return;
            }

            FileHelper.GetFileShortName(CurrentFilePath);
            // Each backslash becomes four: C:\w\a.r is sent as source("C:\\\\w\\\\a.r").
            var script = "source(\"" + CurrentFilePath.Replace("\\", "\\\\\\\\") + "\")";

            // The R command goes out under the "RExecute" notification, with this view model as
            // sender.
            Messenger.Default.Send(new NotificationMessage<string>(this, script, "RExecute"));
        }


        /// <summary>
        /// Sends the selected text as an escaped R command; a null selection result sends nothing.
        /// </summary>
        private async void RunSelectionHandler(object args)
        {
            var browser = args as ChromiumWebBrowser;

            if (browser.CanExecuteJavascriptInMainFrame)
            {
                var result = await browser.EvaluateScriptAsync("getselection()");

                if (result.Result != null)
                {
                    var content = Convert.ToString(result.Result);
                    // Backslashes are doubled first and quotes escaped after, so the text survives
                    // the single-quoted JavaScript string: a'b is sent as a\'b.
                    var command = content.Replace("\\", "\\\\").Replace("'", "\\'");

                    Messenger.Default.Send(new NotificationMessage<string>(this, command, "RExecute"));
                }
            }
        }


        #endregion
    }
}
