/*
 * Drives one code editor tab whose text lives in an embedded Chromium browser. Every edit, save
 * and plot action calls a JavaScript function such as get(), set(), insert_plot_code() or undo()
 * through EvaluateScriptAsync and reads any result back as a string. The last saved text is kept
 * in CurrentFileContent, and CompareFileContent compares the live editor text with it to put a "*"
 * on the pane header and set CurrentFileIsSaved, which the save handlers clear again. Run commands
 * first make sure the file is saved and sits in the working directory. They then either send a
 * command line to the terminal through the MVVM Light Messenger, or fill the static Modules
 * selections and open a dialog. Confirm dialogs report their answer through ConfirmDialogFlag,
 * which the caller reads right after opening them.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using DravoLio.Services;
using DravoLio.Models;
using DravoLio.Utilities.Helpers;
using DravoLio.Startup.Localization;
using DravoLio.Managers;
using DravoLio.Startup.Localization.Languages.CodeEditor;
using DravoLio.Startup.Localization.Languages.Common;
using DravoLio.Properties;
using DravoLio.Views;
using DravoLio.Views.Pojo;
using Microsoft.Win32;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

using CefSharp;
using CefSharp.Wpf;

using Telerik.Windows;
using Telerik.Windows.Controls;
using System.Threading;
using System.Threading.Tasks;

using Resources = DravoLio.Startup.Localization.Languages.CodeEditor.Resources;
using CommonResources = DravoLio.Startup.Localization.Languages.Common.Resources;


namespace DravoLio.ViewModels
{
    public class CodeEditorViewModel : ViewModelBase
    {
        /// <summary>
        /// Matches the file name of a $TABLE block that writes to an SDTAB file, from SDTAB to the
        /// end of that line. The lookbehind lets any text, newlines included, stand between $TABLE
        /// and FILE=, and it allows spaces around the equals sign. For "$TABLE ID TIME DV FILE =
        /// SDTAB1" the match is "SDTAB1". AddPlotCodeHandler uses it to decide whether a plot data
        /// table already exists.
        /// </summary>
        public const String PLOT_DATA_PATTERN = @"(?<=\$TABLE[\s\S\n]+?FILE *= *)SDTAB.*";
        /// <summary>
        /// Finds a commented ";; $PLOT GOF" line, with any number of spaces after the two
        /// semicolons. The trailing .+ needs at least one more character on the line, so the
        /// inserted ";; $PLOT GOF XAXIS=TIME" matches while a bare ";; $PLOT GOF" does not. The
        /// INDIVIDUAL pattern below follows the same rule, and both feed the checkbox state in
        /// ValidateCheckedPlotFlag.
        /// </summary>
        public const String PLOT_ADD_GOF_PATTERN = @";; *\$PLOT GOF.+";
        public const String PLOT_ADD_INDFIT_PATTERN = @";; *\$PLOT INDIVIDUAL.+";
        /// <summary>
        /// Takes the data file name after $DATA in one of three forms, tried in order: the text
        /// between single quotes, the text between double quotes, or a bare run of word characters
        /// and dots. For "$DATA 'pk data.csv'" the match is "pk data.csv", and for "$DATA run1.csv
        /// IGNORE=@" it is "run1.csv". The lookarounds keep the quotes themselves out of the match.
        /// </summary>
        public const String AUTO_OPEN_DATA_FILE_PATTERN = @"((?<=\$DATA\s+\').+?(?=\')|(?<=\$DATA\s+\"").+?(?=\"")|(?<=\$DATA\s+)\b[\w\.]+\b)";

        /// <summary>
        /// add corr plot template
        /// </summary>
        public const String PLOT_ADD_CORR_PATTERN = @";; *\$PLOT CORR.+";
        /// <summary>
        /// These three work like PLOT_DATA_PATTERN but look for PATAB, CATAB and COTAB table files.
        /// AddPlotCodeHandler checks the PATAB one and shows an alert when no such table exists
        /// before it adds the correlation plot line.
        /// </summary>
        public const String PLOT_CORR_PATAB_PATTERN = @"(?<=\$TABLE[\s\S\n]+?FILE *= *)PATAB.*";
        public const String PLOT_CORR_CATAB_PATTERN = @"(?<=\$TABLE[\s\S\n]+?FILE *= *)CATAB.*";
        public const String PLOT_CORR_COTAB_PATTERN = @"(?<=\$TABLE[\s\S\n]+?FILE *= *)COTAB.*";

        private String _codeEditorAddress;
        private RadPane _currentPane;
        private String _currentFileName;
        private String _currentFilePath;
        /// <summary>
        /// True while the editor text differs from CurrentFileContent. CompareFileContent sets it
        /// when it finds a change, and the save handlers reset it to false. TextChangedHandler uses
        /// it to skip further comparisons once a change is known.
        /// </summary>
        private bool _currentFileIsSaved;

        private String _vpcArguments;
        private String _bootstrapArguments;

        private String _createPlots;
        private bool _checkedPlotFlag;
        private String _plotCodeImage;

        private String _selectedAllText;
        private bool _checkedSelectAll;

        private bool _checkedGofPlot;
        private bool _checkedIndFitPlot;

        /// <summary>
        /// Running count of ticked plot checkboxes, shown in the select-all label. The Selected*
        /// handlers step it up and down, while CheckPlotCodeHandler and SelectedAllHandler set it
        /// outright.
        /// </summary>
        private int _checkedPlotCount;
        private String _selectedGofStratifyOn;

        /// <summary>
        /// Holds the editor resources. CompareFileContent takes CustomPaneHeaderTemplate from it
        /// when a pane is first modified.
        /// </summary>
        private ResourceDictionary _resourceDictionary;

        /// <summary>
        /// checkbox of corr checked flag
        /// </summary>
        private bool _checkedCorrPlot;

        /// <summary>
        /// Constructor
        /// </summary>
        public CodeEditorViewModel()
        {
            InitCommands();
            InitMessages();

            // The dictionary loads from a relative URI, so Editor_Resources.xaml has to be found
            // under Views\Resources relative to the application. Its templates are looked up by
            // key later, not here.
            _resourceDictionary = new ResourceDictionary() { Source = new Uri("\\Views\\Resources\\Editor_Resources.xaml", UriKind.Relative) };
        }

        /// <summary>
        /// Commands
        /// </summary>
        public RelayCommand<Object> SaveFileCommand { get; set; }
        public RelayCommand<Object> TextChangedCommand { get; set; }
        public RelayCommand<Object> UndoCommand { get; set; }
        public RelayCommand<Object> RedoCommand { get; set; }
        public RelayCommand<Object> CopyCommand { get; set; }
        public RelayCommand<Object> CutCommand { get; set; }
        public RelayCommand<Object> PasteCommand { get; set; }
        public RelayCommand<Object> FindCommand { get; set; }
        public RelayCommand<Object> CommentCommand { get; set; }
        public RelayCommand<Object> WfnExecuteCommand { get; set; }
        public RelayCommand<Object> PsnExecuteCommand { get; set; }
        public RelayCommand<Object> PsnVpcExecuteCommand { get; set; }
        public RelayCommand<Object> WfnBootstrapExecuteCommand { get; set; }
        public RelayCommand<Object> PsnBootstrapExecuteCommand { get; set; }

        public RelayCommand GraphBuilderCommand { get; set; }

        public String CurrentFileContent { get; set; }

        public RelayCommand<Object> OpenDataFileCommand { get; set; }
        public RelayCommand<Object> OnlyAddPlotDataCodeCommand { get; set; }
        public RelayCommand<Object> CheckPlotCodeCommand { get; set; }
        public RelayCommand<Object> AddPlotCodeCommand { get; set; }
        public RelayCommand SelectedAllCommand { get; set; }
        public RelayCommand<Object> SelectedGofCommand { get; set; }
        public RelayCommand<Object> SelectedIndFitCommand { get; set; }

        public RelayCommand CopyModelCommand { get; set; }
        public RelayCommand<Object> PsnRunrecordExecuteCommand { get; set; }

        /// <summary>
        /// selected corr command
        /// </summary>
        public RelayCommand<Object> SelectedCorrCommand { get; set; }

        /// <summary>
        /// Fields Getters and Setters
        /// </summary>
        public String CodeEditorAddress
        {
            get
            {
                // Filled from Editor.GetCtlAddress() the first time it is read while empty. The
                // getter stores the value without raising PropertyChanged.
                if (String.IsNullOrEmpty(_codeEditorAddress)) { _codeEditorAddress = Editor.GetCtlAddress(); }
                return _codeEditorAddress;
            }
            set
            {
                if (_codeEditorAddress != value)
                {
                    _codeEditorAddress = value;
                    OnPropertyChanged("CodeEditorAddress");
                }
            }
        }

        public RadPane CurrentPane
        {
            get { return _currentPane; }
            set
            {
                if (_currentPane != value)
                {
                    _currentPane = value;
                    OnPropertyChanged("CurrentPane");
                }
            }
        }

        public String CurrentFileName
        {
            get
            {
                // A tab with no name gets "Untitled-" plus the current Input.MaxTabIndex, for
                // example "Untitled-3". The name is fixed the first time it is read.
                if (String.IsNullOrEmpty(_currentFileName)) { _currentFileName = "Untitled-" + Input.MaxTabIndex; }
                return _currentFileName;
            }
            set
            {
                if (_currentFileName != value)
                {
                    _currentFileName = value;
                    OnPropertyChanged("CurrentFileName");
                }
            }
        }

        public String CurrentFilePath
        {
            get
            {
                // An empty path is turned into null, so a null check alone tells callers such as
                // ValidateCurrentFileIsSaved and SaveFileHandler that the tab has never been
                // written to disk.
                if (String.IsNullOrEmpty(_currentFilePath)) { _currentFilePath = null; }
                return _currentFilePath;
            }
            set
            {
                if (_currentFilePath != value)
                {
                    _currentFilePath = value;
                    OnPropertyChanged("CurrentFilePath");
                }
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
                if (_currentFileIsSaved != value)
                {
                    _currentFileIsSaved = value;
                    OnPropertyChanged("CurrentFileIsSaved");
                    // Each real change is copied to Content.SavedFlag, so whatever reads that flag
                    // sees the same modified state as this view model.
                    Content.SavedFlag = _currentFileIsSaved;
                }
            }
        }

        public bool CheckedPlotFlag
        {
            get
            {
                return _checkedPlotFlag;
            }
            set
            {
                if (_checkedPlotFlag != value)
                {
                    _checkedPlotFlag = value;
                    OnPropertyChanged("CheckedPlotFlag");
                }
            }
        }

        public String VpcArguments
        {
            get
            {
                // Empty strings are turned into null here, as in BootstrapArguments and
                // CreatePlots below.
                if (String.IsNullOrEmpty(_vpcArguments)) { _vpcArguments = null; }
                return _vpcArguments;
            }
            set
            {
                if (_vpcArguments != value)
                {
                    _vpcArguments = value;
                    OnPropertyChanged("VpcArguments");
                }
            }
        }

        public String BootstrapArguments
        {
            get
            {
                if (String.IsNullOrEmpty(_bootstrapArguments)) { _bootstrapArguments = null; }
                return _bootstrapArguments;
            }
            set
            {
                if (_bootstrapArguments != value)
                {
                    _bootstrapArguments = value;
                    OnPropertyChanged("BootstrapArguments");
                }
            }
        }

        public String CreatePlots
        {
            get
            {
                if (String.IsNullOrEmpty(_createPlots)) { _createPlots = null; }
                return _createPlots;
            }
            set
            {
                if (_createPlots != value)
                {
                    _createPlots = value;
                    OnPropertyChanged("CreatePlots");
                }
            }
        }

        public String PlotCodeImage
        {
            get
            {
                if (String.IsNullOrEmpty(_plotCodeImage))
                {
                    // When no value is set, the four hex digits after the leading "&#x" of the
                    // entity text are parsed into a single char, and that char becomes the default
                    // text. ValidateCheckedPlotFlag switches between this char and one parsed the
                    // same way from "&#xe118".
                    var img = (char)int.Parse("&#xe11e".Substring(3, 4), NumberStyles.HexNumber);
                    _plotCodeImage = img.ToString();
                }
                return _plotCodeImage;
            }
            set
            {
                if (_plotCodeImage != value)
                {
                    _plotCodeImage = value;
                    OnPropertyChanged("PlotCodeImage");
                }
            }
        }

        public String SelectedAllText
        {
            get
            {
                // Falls back to the localized SelectedAll text whenever the field is empty.
                // CheckPlotCodeHandler and the Selected* handlers swap it for a count when plots
                // are ticked.
                if (String.IsNullOrEmpty(_selectedAllText)) { _selectedAllText = Resources.SelectedAll; }
                return _selectedAllText;
            }
            set
            {
                if (_selectedAllText != value)
                {
                    _selectedAllText = value;
                    OnPropertyChanged("SelectedAllText");
                }
            }
        }

        public bool CheckedSelectedAll
        {
            get
            {
                return _checkedSelectAll;
            }
            set
            {
                if (_checkedSelectAll != value)
                {
                    _checkedSelectAll = value;
                    OnPropertyChanged("CheckedSelectedAll");
                }
            }
        }

        public bool CheckedGofPlot
        {
            get
            {
                return _checkedGofPlot;
            }
            set
            {
                if (_checkedGofPlot != value)
                {
                    _checkedGofPlot = value;
                    OnPropertyChanged("CheckedGofPlot");
                }
            }
        }

        public bool CheckedIndFitPlot
        {
            get
            {
                return _checkedIndFitPlot;
            }
            set
            {
                if (_checkedIndFitPlot != value)
                {
                    _checkedIndFitPlot = value;
                    OnPropertyChanged("CheckedIndFitPlot");
                }
            }
        }

        public int CheckedPlotCount
        {
            get { return _checkedPlotCount; }
            set
            {
                if (_checkedPlotCount != value)
                {
                    _checkedPlotCount = value;
                    OnPropertyChanged("CheckedPlotCount");
                }
            }
        }

        public String SelectedGofStratifyOn
        {
            get
            {
                // Never returns null: a null field becomes an empty string on first read.
                if (_selectedGofStratifyOn == null) { _selectedGofStratifyOn = ""; }
                return _selectedGofStratifyOn;
            }
            set
            {
                if (_selectedGofStratifyOn != value)
                {
                    _selectedGofStratifyOn = value;
                    OnPropertyChanged("SelectedGofStratifyOn");
                }
            }
        }

        public bool CheckedCorrPlot
        {
            get
            {
                return _checkedCorrPlot;
            }
            set
            {
                if (_checkedCorrPlot != value)
                {
                    _checkedCorrPlot = value;
                    OnPropertyChanged("CheckedCorrPlot");
                }
            }
        }

        /// <summary>
        /// Methods
        /// </summary>
        #region Command Initialize Method
        private void InitCommands()
        {
            // Only the save command awaits its handler inside the lambda. The other handlers are
            // async void or synchronous, so they are simply called and run on by themselves.
            SaveFileCommand = new RelayCommand<Object>(async x =>
            {
                await this.SaveFileHandler(x);
            });

            TextChangedCommand = new RelayCommand<Object>(x =>
            {
                this.TextChangedHandler(x);
            });

            UndoCommand = new RelayCommand<Object>(x =>
            {
                this.UndoHandler(x);
            });

            RedoCommand = new RelayCommand<Object>(x =>
            {
                this.RedoHandler(x);
            });

            CopyCommand = new RelayCommand<Object>(x =>
            {
                this.CopyHandler(x);
            });

            CutCommand = new RelayCommand<Object>(x =>
            {
                this.CutHandler(x);
            });

            PasteCommand = new RelayCommand<Object>(x =>
            {
                this.PasteHandler(x);
            });

            FindCommand = new RelayCommand<Object>(x =>
            {
                this.FindHandler(x);
            });

            CommentCommand = new RelayCommand<Object>(x =>
            {
                this.CommentHandler(x);
            });

            WfnExecuteCommand = new RelayCommand<Object>(x =>
            {
                this.WfnExecuteHandler(x);
            });

            PsnExecuteCommand = new RelayCommand<Object>(x =>
            {
                this.PsnExecuteHandler(x);
            });

            PsnVpcExecuteCommand = new RelayCommand<Object>(x =>
            {
                this.PsnVpcExecuteHandler(x);
            });

            WfnBootstrapExecuteCommand = new RelayCommand<Object>(x =>
            {
                this.WfnBoostrapExecuteHandler(x);
            });

            PsnBootstrapExecuteCommand = new RelayCommand<Object>(x =>
            {
                this.PsnBoostrapExecuteHandler(x);
            });

            GraphBuilderCommand = new RelayCommand(new Action(GraphBuilderHandler));

            OpenDataFileCommand = new RelayCommand<Object>(x =>
            {
                this.OpenDataFileHandler(x);
            });

            OnlyAddPlotDataCodeCommand = new RelayCommand<Object>(x =>
            {
                this.OnlyAddPlotDataCodeHandler(x);
            });

            CheckPlotCodeCommand = new RelayCommand<Object>(x =>
            {
                this.CheckPlotCodeHandler(x);
            });

            AddPlotCodeCommand = new RelayCommand<Object>(x =>
            {
                this.AddPlotCodeHandler(x);
            });

            SelectedAllCommand = new RelayCommand(new Action(this.SelectedAllHandler));

            SelectedGofCommand = new RelayCommand<Object>(x =>
            {
                this.SelectedGofHandler(x);
            });

            SelectedIndFitCommand = new RelayCommand<Object>(x =>
            {
                this.SelectedIndFitHandler(x);
            });

            CopyModelCommand = new RelayCommand(new Action(this.CopyModelHandler));

            PsnRunrecordExecuteCommand = new RelayCommand<Object>(x =>
            {
                this.PsnRunrecordExecuteHandler(x);
            });

            SelectedCorrCommand = new RelayCommand<object>(x =>
            {
                SelectedCorrHandler(x);
            });
        }
        #endregion

        #region Messenger Initialize Method
        private void InitMessages()
        {
            // Listens to every NotificationMessage<string> sent through the default Messenger and
            // leaves the filtering to the receiver. Registration is per instance, so every
            // registered view model gets each message.
            Messenger.Default.Register<NotificationMessage<string>>(this, NotificationMessageReceived);
        }
        #endregion

        #region Receive From PaneViewModel
        private void NotificationMessageReceived(NotificationMessage<string> msg)
        {
            // Only "TextChanged" is handled. Its content is a string, so the KeyEventArgs cast in
            // TextChangedHandler gives null and only the content comparison runs.
            if (msg.Notification == "TextChanged")
            {
                this.TextChangedHandler(msg.Content);
            }
        }
        #endregion

        /// <summary>
        /// Writes the editor text to CurrentFilePath. A tab without a path first asks for a .ctl
        /// file name, seeded from the tab name without any "*", and stores the chosen name and
        /// path. A new file is written as UTF-8, while an existing one is rewritten with
        /// Encoding.Default. The text is read with get() and kept as CurrentFileContent so later
        /// comparisons start from it, and the plot checkboxes are re-synced from it. args must be
        /// the editor's ChromiumWebBrowser.
        /// </summary>
        public async Task SaveFileHandler(Object args)
        {
            Encoding theEncoder = System.Text.Encoding.UTF8;

            var browser = args as ChromiumWebBrowser;
            var vm = (browser.DataContext as CodeEditorViewModel);
            String fileContents = String.Empty;

            if (this.CurrentFilePath == null)
            {
                SaveFileDialog saveCtlFileDialog = DialogHelper.GetInstance().SaveFileDialog("Ctl Files (*.ctl)|*.ctl");
                saveCtlFileDialog.FileName = this.CurrentFileName.Replace("*", "").TrimEnd();
                if (saveCtlFileDialog.ShowDialog() == true)
                {
                    vm.CurrentFileName = Path.GetFileName(saveCtlFileDialog.FileName);
                    vm.CurrentFilePath = saveCtlFileDialog.FileName;

                    fileContents = saveCtlFileDialog.FileName;
                }
                else
                {
                    // Cancelling sets CurrentFileIsSaved to false and returns, so nothing is read
                    // or written and the path stays null.
                    this.CurrentFileIsSaved = false;
                    return;
                }
            }
            else
            {
                theEncoder = System.Text.Encoding.Default;

                fileContents = this.CurrentFilePath;
            }

            if (browser.CanExecuteJavascriptInMainFrame)
            {
                var result = await browser.EvaluateScriptAsync("get()");
                var retEditor = Convert.ToString(result.Result);

                this.CurrentFileContent = retEditor;

                // By this point CurrentFilePath is set in both branches, either from the dialog or
                // from before, so the write goes to the chosen file.
                FileHelper.WriteToTextFile(this.CurrentFilePath, retEditor, theEncoder);

                this.ValidateCheckedPlotFlag(retEditor);
            }

            // After the write the modified flag is reset and the trailing "*" that
            // CompareFileContent adds is removed. For "model1.ctl*" the name and the pane header
            // both become "model1.ctl".
            vm.CurrentFileIsSaved = false;
            this.CurrentFileName = this.CurrentFileName.Replace("*", "").TrimEnd();
            this.CurrentPane.Header = this.CurrentFileName;
        }

        /// <summary>
        /// Always prompts for a .ctl path, even when the tab already has one, and writes the editor
        /// text there as UTF-8. A cancelled dialog leaves the name, path and flags as they were.
        /// Unlike SaveFileHandler, it does not re-sync the plot checkboxes from the saved text.
        /// </summary>
        public async void SaveAsFileHandler(Object args)
        {
            Encoding theEncoder = System.Text.Encoding.UTF8;

            var browser = args as ChromiumWebBrowser;
            var vm = (browser.DataContext as CodeEditorViewModel);

            SaveFileDialog saveCtlFileDialog = DialogHelper.GetInstance().SaveFileDialog("Ctl Files (*.ctl)|*.ctl");
            saveCtlFileDialog.FileName = this.CurrentFileName.Replace("*", "").TrimEnd();
            if (saveCtlFileDialog.ShowDialog() == true)
            {
                this.CurrentFileName = Path.GetFileName(saveCtlFileDialog.FileName);
                this.CurrentFilePath = saveCtlFileDialog.FileName;

                if (browser.CanExecuteJavascriptInMainFrame)
                {
                    var result = await browser.EvaluateScriptAsync("get()");
                    var retEditor = Convert.ToString(result.Result);

                    this.CurrentFileContent = retEditor;

                    FileHelper.WriteToTextFile(this.CurrentFilePath, retEditor, theEncoder);
                }

                this.CurrentFileIsSaved = false;
                this.CurrentFileName = this.CurrentFileName.Replace("*", "").TrimEnd();
                this.CurrentPane.Header = this.CurrentFileName;
            }
        }

        /// <summary>
        /// MatchPlotArguments
        /// </summary>
        /// <param name="contents"></param>
        public async void MatchPlotArguments(String contents)
        {
            // Copies the ID, time and DV column names that the Editor helpers find in the text
            // into the shared Modules settings. Each one is written only when found, so an empty
            // result keeps whatever value an earlier file left there.
            var strIdColumn = Editor.GetMatchIDValue(contents);
            var strTimeColumn = Editor.GetMatchTimeValue(contents);
            var strDvColumn = Editor.GetMatchDVValue(contents);
            if (!String.IsNullOrEmpty(strIdColumn))
            {
                Modules.CommonId = strIdColumn;
            }
            if (!String.IsNullOrEmpty(strTimeColumn))
            {
                Modules.CommonTime = strTimeColumn;
            }
            if (!String.IsNullOrEmpty(strDvColumn))
            {
                Modules.CommonDv = strDvColumn;
            }
        }

        /// <summary>
        /// ValidateCheckedPlotFlag
        /// </summary>
        /// <param name="contents"></param>
        public async void ValidateCheckedPlotFlag(String contents)
        {
            // Sets the GOF, individual-fit and correlation checkboxes according to whether their
            // ";; $PLOT" lines appear in the text. It then picks the plot image and
            // CheckedPlotFlag according to whether any of them does. With none present, select-all
            // is cleared as well. Null text leaves every property untouched.
            if (contents == null) { return; }
            bool gofFlag = RegexHelper.IsMatch(contents, PLOT_ADD_GOF_PATTERN);
            bool indFitFlag = RegexHelper.IsMatch(contents, PLOT_ADD_INDFIT_PATTERN);
            bool corrFlag = RegexHelper.IsMatch(contents, PLOT_ADD_CORR_PATTERN);

            // Both chars are parsed from the four hex digits after "&#x". chr1 is shown when some
            // plot line exists, and chr2, the same char PlotCodeImage falls back to, when none
            // does.
            var chr1 = (char)int.Parse("&#xe118".Substring(3, 4), NumberStyles.HexNumber);
            var chr2 = (char)int.Parse("&#xe11e".Substring(3, 4), NumberStyles.HexNumber);

            this.CheckedGofPlot = gofFlag;
            this.CheckedIndFitPlot = indFitFlag;
            this.CheckedCorrPlot = corrFlag;

            if (gofFlag || indFitFlag || corrFlag)
            {
                this.PlotCodeImage = chr1.ToString();
                this.CheckedPlotFlag = true;
            }
            else
            {
                this.CheckedSelectedAll = false;
                this.PlotCodeImage = chr2.ToString();
                this.CheckedPlotFlag = false;
            }
        }

        /// <summary>
        /// Undo, redo, copy, cut, paste and comment all follow one shape. Each calls the named
        /// editor function when the frame can run scripts, then runs CompareFileContent so the
        /// header "*" and the modified flag follow any change in the text. CompareFileContent finds
        /// its browser through CurrentPane, not through args, so CurrentPane must hold a
        /// CodeEditor.
        /// </summary>
        private async void UndoHandler(Object args)
        {
            var browser = args as ChromiumWebBrowser;

            if (browser.CanExecuteJavascriptInMainFrame)
            {
                await browser.EvaluateScriptAsync("undo()");
            }

            this.CompareFileContent();
        }

        private async void RedoHandler(Object args)
        {
            var browser = args as ChromiumWebBrowser;

            if (browser.CanExecuteJavascriptInMainFrame)
            {
                await browser.EvaluateScriptAsync("redo()");
            }

            this.CompareFileContent();
        }

        private async void CopyHandler(Object args)
        {
            var browser = args as ChromiumWebBrowser;

            if (browser.CanExecuteJavascriptInMainFrame)
            {
                await browser.EvaluateScriptAsync("copy()");
            }

            this.CompareFileContent();
        }

        private async void CutHandler(Object args)
        {
            var browser = args as ChromiumWebBrowser;

            if (browser.CanExecuteJavascriptInMainFrame)
            {
                await browser.EvaluateScriptAsync("cut()");
            }

            this.CompareFileContent();
        }

        private async void PasteHandler(Object args)
        {
            var browser = args as ChromiumWebBrowser;

            if (browser.CanExecuteJavascriptInMainFrame)
            {
                await browser.EvaluateScriptAsync("paste()");
            }

            this.CompareFileContent();
        }

        /// <summary>
        /// Find changes no text, so unlike its neighbours it skips CompareFileContent.
        /// </summary>
        private async void FindHandler(Object args)
        {
            var browser = args as ChromiumWebBrowser;

            if (browser.CanExecuteJavascriptInMainFrame)
            {
                await browser.EvaluateScriptAsync("find()");
            }
        }

        private async void CommentHandler(Object args)
        {
            var browser = args as ChromiumWebBrowser;

            if (browser.CanExecuteJavascriptInMainFrame)
            {
                await browser.EvaluateScriptAsync("comment()");
            }

            this.CompareFileContent();
        }

        /// <summary>
        /// Runs the current file with nmgo in the terminal. It stops if the user declines to save
        /// or to switch the working directory. Otherwise it shows the busy footer, sends the NMCTL
        /// environment line for the file extension, waits, and sends the run command. It then asks
        /// the list pane to refresh and brings the terminal forward. The plot pane is selected too
        /// when the file already carries plot code.
        /// </summary>
        private async void WfnExecuteHandler(Object args)
        {
            var browser = args as ChromiumWebBrowser;

            // Both checks return true to mean "stop". The save check is awaited so the file on
            // disk is current before the run command is built.
            if (await ValidateCurrentFileIsSaved(browser))
            {
                return;
            }

            if (ValidateCurrentFileDirectory())
            {
                return;
            }

            Footer.IsBusy = true;
            Footer.BusyContent = Resources.RunScript;

            var extension = FileHelper.GetFileExtension(this.CurrentFilePath);
            // Only .ctl and .mod, in any letter case, set NMCTL and Editor.WfnRunFileExtension.
            // Any other extension sends no environment line and leaves WfnRunFileExtension at its
            // previous value.
            if (extension.ToLower().Equals(".ctl"))
            {
                var env = "set NMCTL=.ctl";

                Messenger.Default.Send<NotificationMessage<string>>(new NotificationMessage<string>(this, env, "SetEnvironmentVariable"));

                Editor.WfnRunFileExtension = ".ctl";
            }
            else if (extension.ToLower().Equals(".mod"))
            {
                var env = "set NMCTL=.mod";

                Messenger.Default.Send<NotificationMessage<string>>(new NotificationMessage<string>(this, env, "SetEnvironmentVariable"));

                Editor.WfnRunFileExtension = ".mod";
            }
            // Holds the calling thread for one second, so the environment line is sent a full
            // second before the run command.
            System.Threading.Thread.Sleep(1000);

            var fileshortname = FileHelper.GetFileShortName(this.CurrentFilePath);
            var command = "nmgo " + fileshortname;

            Messenger.Default.Send<NotificationMessage<string>>(new NotificationMessage<string>(this, command, "WfnExecute"));

            // The refresh request carries the current theme name as its content.
            Messenger.Default.Send<NotificationMessage<string>>(new NotificationMessage<string>(this, EnvironmentManager.DravolioEnvironment.CurrrentTheme.ToString(), "RefreshLstPane"));

            // Output plots area
            if (this.CheckedPlotFlag)
            {
                Output.PlotPaneSelected = true;
            }

            // Updates the workflow entry for this file path through the Editor helper after the
            // command has been sent.
            Editor.UpdateExtWorkflowItem(this.CurrentFilePath);

            Terminal.TerminalPaneSelected = true;
        }

        private async void PsnExecuteHandler(Object args)
        {
            var browser = args as ChromiumWebBrowser;

            if (await ValidateCurrentFileIsSaved(browser))
            {
                return;
            }

            if (ValidateCurrentFileDirectory())
            {
                return;
            }

            Footer.IsBusy = true;
            Footer.BusyContent = Resources.RunScript;

            // Sends "execute" followed by the file name from CurrentFilePath. Unlike
            // WfnExecuteHandler, no environment line is sent and there is no pause before the
            // command.
            var command = "execute " + FileHelper.GetFileName(this.CurrentFilePath);

            Messenger.Default.Send<NotificationMessage<string>>(new NotificationMessage<string>(this, command, "PsnExecute"));

            // Output plots area
            if (this.CheckedPlotFlag)
            {
                Output.PlotPaneSelected = true;
            }

            Editor.UpdateExtWorkflowItem(this.CurrentFilePath);

            Terminal.TerminalPaneSelected = true;
        }

        /// <summary>
        /// Opens the command dialog preset for this menu entry instead of running anything
        /// directly. The selected file name, its path and the module and sub-module indices are
        /// written to static Modules fields, then a new Modules view is placed in a non-resizable
        /// DialogWindow. This entry selects module 0 and sub-module 0 whatever WfnEnabled holds.
        /// </summary>
        private async void WfnBoostrapExecuteHandler(Object args)
        {
            // This overload reads the browser from CurrentPane, since args here are routed event
            // args rather than the browser.
            if (await ValidateCurrentFileIsSaved())
            {
                return;
            }

            if (ValidateCurrentFileDirectory())
            {
                return;
            }

            // args must be RadRoutedEventArgs whose Source is a RadMenuItem. The enclosing
            // RadSplitButton, if there is one, is closed before the dialog opens.
            var splitbutton = (((args as RadRoutedEventArgs).Source as RadMenuItem)).ParentOfType<RadSplitButton>();
            if(splitbutton != null)
            {
                splitbutton.IsOpen = false;
            }

            Modules.OutputRunrecordMode = 1;
            Modules.SelectedFileName = Path.GetFileName(this.CurrentFilePath);
            Modules.SelectedFilePath = this.CurrentFilePath;
            Modules.SelectedModuleIndex = "0";
            Modules.SelectedSubModuleIndex = "0";

            var content = new Modules();

            var dialog = new DialogWindow();
            dialog.CanResize = ResizeMode.NoResize;
            dialog.WindowHeader = Resources.NonmemCmd;
            dialog.WindowContent = content;

            OpenWindow(dialog);
        }

        /// <summary>
        /// Opens the same dialog as the bootstrap handlers but with sub-module 0. The module index
        /// is 1 when WfnEnabled is set and 0 otherwise. The plot pane is selected right after the
        /// dialog call.
        /// </summary>
        private async void PsnVpcExecuteHandler(Object args)
        {
            if (await ValidateCurrentFileIsSaved())
            {
                return;
            }

            if (ValidateCurrentFileDirectory())
            {
                return;
            }

            var splitbutton = (((args as RadRoutedEventArgs).Source as RadMenuItem)).ParentOfType<RadSplitButton>();
            if (splitbutton != null)
            {
                splitbutton.IsOpen = false;
            }

            Modules.SelectedFileName = Path.GetFileName(this.CurrentFilePath);
            Modules.SelectedFilePath = this.CurrentFilePath;

            Modules.OutputRunrecordMode = 1;
            if (EnvironmentManager.DravolioEnvironment.WfnEnabled)
            {
                Modules.SelectedModuleIndex = "1";
            }
            else
            {
                Modules.SelectedModuleIndex = "0";
            }
            Modules.SelectedSubModuleIndex = "0";

            var content = new Modules();

            var dialog = new DialogWindow();
            dialog.CanResize = ResizeMode.NoResize;
            dialog.WindowHeader = Resources.NonmemCmd;
            dialog.WindowContent = content;

            OpenWindow(dialog);

            // Output plots area
            Output.PlotPaneSelected = true;
        }


        /// <summary>
        /// Same as the VPC handler, except that sub-module 1 is selected and the plot pane is not
        /// switched.
        /// </summary>
        private async void PsnBoostrapExecuteHandler(Object args)
        {
            if (await ValidateCurrentFileIsSaved())
            {
                return;
            }

            if (ValidateCurrentFileDirectory())
            {
                return;
            }

            var splitbutton = (((args as RadRoutedEventArgs).Source as RadMenuItem)).ParentOfType<RadSplitButton>();
            if (splitbutton != null)
            {
                splitbutton.IsOpen = false;
            }

            Modules.SelectedFileName = Path.GetFileName(this.CurrentFilePath);
            Modules.SelectedFilePath = this.CurrentFilePath;

            Modules.OutputRunrecordMode = 1;
            if (EnvironmentManager.DravolioEnvironment.WfnEnabled)
            {
                Modules.SelectedModuleIndex = "1";
            }
            else
            {
                Modules.SelectedModuleIndex = "0";
            }
            Modules.SelectedSubModuleIndex = "1";

            var content = new Modules();

            var dialog = new DialogWindow();
            dialog.CanResize = ResizeMode.NoResize;
            dialog.WindowHeader = Resources.NonmemCmd;
            dialog.WindowContent = content;

            OpenWindow(dialog);
        }

        /// <summary>
        /// Same shape again, selecting sub-module 2, with the module index again following
        /// WfnEnabled.
        /// </summary>
        private async void PsnRunrecordExecuteHandler(Object args)
        {
            if (await ValidateCurrentFileIsSaved())
            {
                return;
            }

            if (ValidateCurrentFileDirectory())
            {
                return;
            }

            var splitbutton = (((args as RadRoutedEventArgs).Source as RadMenuItem)).ParentOfType<RadSplitButton>();
            if (splitbutton != null)
            {
                splitbutton.IsOpen = false;
            }

            Modules.SelectedFileName = Path.GetFileName(this.CurrentFilePath);
            Modules.SelectedFilePath = this.CurrentFilePath;

            Modules.OutputRunrecordMode = 1;
            if (EnvironmentManager.DravolioEnvironment.WfnEnabled)
            {
                Modules.SelectedModuleIndex = "1";
            }
            else
            {
                Modules.SelectedModuleIndex = "0";
            }
            Modules.SelectedSubModuleIndex = "2";

            var content = new Modules();

            var dialog = new DialogWindow();
            dialog.CanResize = ResizeMode.NoResize;
            dialog.WindowHeader = Resources.NonmemCmd;
            dialog.WindowContent = content;

            OpenWindow(dialog);
        }

        private void GraphBuilderHandler()
        {
        }

        /// <summary>
        /// Result callback for the plot-table confirm dialogs. OK sets ConfirmDialogFlag and clears
        /// CheckedPlotFlag; any other close clears ConfirmDialogFlag and sets CheckedPlotFlag. In
        /// AddPlotCodeHandler an OK is followed by inserting plot code, which sets CheckedPlotFlag
        /// back to true.
        /// </summary>
        private void OnConfirmClosed(object sender, WindowClosedEventArgs e)
        {
            if (e.DialogResult == true)
            {
                this.ConfirmDialogFlag = true;

                this.CheckedPlotFlag = false;
            }
            else
            {
                this.ConfirmDialogFlag = false;

                this.CheckedPlotFlag = true;
            }
        }

        /// <summary>
        /// Returns true when the run should stop. A tab with no path, or with "*" in its name,
        /// triggers a save prompt. Confirming saves through the browser of the current pane and
        /// returns false; declining returns true. A saved, unchanged tab returns false without any
        /// dialog.
        /// </summary>
        private async Task<bool> ValidateCurrentFileIsSaved()
        {
            bool flag = false;

            if (this.CurrentFilePath == null || this.CurrentFileName.Contains("*"))
            {
                var parameters = new DialogParameters()
                {
                    Header = CommonResources.Warning,
                    Content = Resources.SaveCurrentFileMessageRun,
                    Owner = Application.Current.MainWindow,
                    Closed = OnValidateExecuteConfirmClosed
                };

                this.OpenConfirmSaveAndRunDialog(parameters);

                // The flag is read right after OpenConfirmSaveAndRunDialog returns, so
                // OnValidateExecuteConfirmClosed must already have stored the answer by then.
                if (this.ConfirmDialogFlag)
                {
                    flag = false;

                    var browser = (((ContentControl)this.CurrentPane).Content as CodeEditor).editorWebBrowser;
                    // The save is awaited, so the run starts once the file is on disk.
                    await this.SaveFileHandler(browser);
                }
                else
                {
                    flag = true;
                }  
            }

            return flag;
        }

        /// <summary>
        /// Same check as the parameterless overload, but it saves through the browser passed in by
        /// the caller.
        /// </summary>
        private async Task<bool> ValidateCurrentFileIsSaved(ChromiumWebBrowser browser)
        {
            bool flag = false;

            if (this.CurrentFilePath == null || this.CurrentFileName.Contains("*"))
            {
                var parameters = new DialogParameters()
                {
                    Header = CommonResources.Warning,
                    Content = Resources.SaveCurrentFileMessageRun,
                    Owner = Application.Current.MainWindow,
                    Closed = OnValidateExecuteConfirmClosed
                };

                this.OpenConfirmSaveAndRunDialog(parameters);

                if (this.ConfirmDialogFlag)
                {
                    flag = false;

                    await this.SaveFileHandler(browser);
                }
                else
                {
                    flag = true;
                }
            }

            return flag;
        }

        /// <summary>
        /// Returns true when the run should stop. If the file's folder differs from the default
        /// working directory, the user is asked to switch. On OK the folder becomes the working
        /// directory in the explorer, the global options and the stored environment, and the
        /// terminal is told to change drive and folder. The comparison is an exact, case-sensitive
        /// string match, so a folder that differs only in letter case counts as a different folder.
        /// </summary>
        private bool ValidateCurrentFileDirectory()
        {
            string directory = Path.GetDirectoryName(this.CurrentFilePath);
            if (!EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory.Equals(directory))
            {
                var parameters = new DialogParameters()
                {
                    Header = CommonResources.Warning,
                    Content = Resources.SetWorkingDirectoryMessage,
                    OkButtonContent = CommonResources.OK,
                    CancelButtonContent = CommonResources.Cancel,
                    Owner = Application.Current.MainWindow,
                    Closed = OnValidateExecuteConfirmClosed
                };

                this.OpenConfirmDialog(parameters);

                if (this.ConfirmDialogFlag)
                {
                    // Strips the "*" from the name and the header. The file itself is not saved
                    // here.
                    this.CurrentFileName = this.CurrentFileName.Replace("*", "").TrimEnd();
                    this.CurrentPane.Header = this.CurrentFileName;

                    Explorer.DefaultWorkingDirectory = directory;
                    GlobalOptions.DefaultWorkingDirectory = directory;

                    // Each backslash in the folder is doubled before both terminal commands are
                    // built, so D:\models becomes D:\\models and the cd command reads "cd
                    // D:\\models".
                    String workingDirectory = directory.Replace(@"\", @"\\");
                    // Builds a drive switch from a prefix of the escaped folder plus ":;". The
                    // prefix length is the colon index in the application's base directory. With a
                    // base directory of C:\app\ that index is 1, so for D:\models the command is
                    // "D:;".
                    String cmd = workingDirectory.Substring(0, AppDomain.CurrentDomain.BaseDirectory.IndexOf(':')) + @":;";
                    Messenger.Default.Send<NotificationMessage<string>>(new NotificationMessage<string>(this, cmd, "SetCurrentDiretory"));

                    String tcmd = @"cd " + workingDirectory;
                    Messenger.Default.Send<NotificationMessage<string>>(new NotificationMessage<string>(this, tcmd, "SetCurrentDiretory"));

                    // Waits 300 ms after the two terminal commands before the new directory is
                    // stored.
                    System.Threading.Thread.Sleep(300);

                    EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory = directory;
                    EnvironmentManager.UpdateDefaultWorkingDirecotry(directory);

                    return false;
                }
                else { return true; }
            }
            else
            {
                // When the folders already match, the dialog is skipped but the same drive and cd
                // commands are still sent, so the terminal follows the file's folder before every
                // run.
                String workingDirectory = directory.Replace(@"\", @"\\");
                String cmd = workingDirectory.Substring(0, AppDomain.CurrentDomain.BaseDirectory.IndexOf(':')) + @":;";
                Messenger.Default.Send<NotificationMessage<string>>(new NotificationMessage<string>(this, cmd, "SetCurrentDiretory"));

                String tcmd = @"cd " + workingDirectory;
                Messenger.Default.Send<NotificationMessage<string>>(new NotificationMessage<string>(this, tcmd, "SetCurrentDiretory"));

                return false;
            }
        }

        /// <summary>
        /// Shared close callback for the save, directory and refresh dialogs. Only an explicit OK
        /// (DialogResult true) sets ConfirmDialogFlag; closing the window any other way counts as a
        /// refusal.
        /// </summary>
        private void OnValidateExecuteConfirmClosed(object sender, WindowClosedEventArgs e)
        {
            if (e.DialogResult == true)
            {
                this.ConfirmDialogFlag = true;
            }
            else
            {
                this.ConfirmDialogFlag = false;
            }
        }

        /// <summary>
        /// Once the tab is known to differ from its saved text, further key events are marked
        /// handled and no comparison runs; until then each change triggers CompareFileContent. args
        /// may be a KeyEventArgs from the view or a string from the messenger, in which case
        /// eventArgs is null.
        /// </summary>
        private void TextChangedHandler(Object args)
        {
            var eventArgs = args as KeyEventArgs;

            if (this.CurrentFileIsSaved)
            {
                if (eventArgs != null) { eventArgs.Handled = true; }
                return;
            }

            this.CompareFileContent();
        }

        /// <summary>
        /// Compare File Content
        /// 
        /// To determine change script then to add start character of File name.
        /// </summary>
        private async void CompareFileContent()
        {
            // Reads the live editor text and, when it differs from CurrentFileContent, marks the
            // tab modified. A single "*" is appended to the pane header, CurrentFileName takes the
            // header text including that "*", and CurrentFileIsSaved becomes true. The "*" in
            // CurrentFileName is what ValidateCurrentFileIsSaved looks for. Text equal to
            // CurrentFileContent changes nothing, even if the tab was marked before.
            var browser = (((ContentControl)this.CurrentPane).Content as CodeEditor).editorWebBrowser;

            if (browser.CanExecuteJavascriptInMainFrame)
            {
                var result = await browser.EvaluateScriptAsync("get()");
                var retEditor = Convert.ToString(result.Result);

                if (!retEditor.Equals(this.CurrentFileContent))
                {
                    if (!this.CurrentPane.Header.ToString().Contains("*"))
                    {
                        this.CurrentPane.Header = this.CurrentPane.Header + "*"; 
                    }
                    this.CurrentFileName = this.CurrentPane.Header.ToString();

                    // A pane still using ManifestModelHeaderTemplate is switched to
                    // CustomPaneHeaderTemplate. Renaming the pane to the new key keeps this branch
                    // from running a second time.
                    if (this.CurrentPane.Name == "ManifestModelHeaderTemplate")
                    {
                        this.CurrentPane.HeaderTemplate = (DataTemplate)_resourceDictionary["CustomPaneHeaderTemplate"];
                        this.CurrentPane.Name = "CustomPaneHeaderTemplate";
                    }

                    this.CurrentFileIsSaved = true;
                }
            }
        }

        /// <summary>
        /// Asks the editor for its data file line through get_data_filename() and takes the name
        /// from it with AUTO_OPEN_DATA_FILE_PATTERN. It then sends an "Open" request, aimed at
        /// Input, for that name in the folder of the current file. Nothing is sent when the text
        /// has no match.
        /// </summary>
        private async void OpenDataFileHandler(Object args)
        {
            var browser = args as ChromiumWebBrowser;

            if (browser.CanExecuteJavascriptInMainFrame)
            {
                var result = await browser.EvaluateScriptAsync("get_data_filename()");
                var retEditor = Convert.ToString(result.Result);

                if (RegexHelper.IsMatch(retEditor, AUTO_OPEN_DATA_FILE_PATTERN))
                {
                    var fileName = RegexHelper.GetMatchValue(retEditor, AUTO_OPEN_DATA_FILE_PATTERN);

                    // The name is appended to the control file's folder with a backslash. For
                    // C:\work\run1.ctl and run1.csv the request carries C:\work\run1.csv.
                    var dataFilePath = Path.GetDirectoryName(this.CurrentFilePath) + @"\" + fileName;

                    Messenger.Default.Send<NotificationMessage<string>>(new NotificationMessage<string>(this, Input, dataFilePath, "Open"));
                }
            }
        }

        /// <summary>
        /// Does the same match on the text passed in, and sends an "OpenDataFile" request instead
        /// of "Open".
        /// </summary>
        public async void AutoOpenDataFileInCtlHandler(String content)
        {
            if (RegexHelper.IsMatch(content, AUTO_OPEN_DATA_FILE_PATTERN))
            {
                var fileName = RegexHelper.GetMatchValue(content, AUTO_OPEN_DATA_FILE_PATTERN);

                var dataFilePath = Path.GetDirectoryName(this.CurrentFilePath) + @"\" + fileName;

                Messenger.Default.Send<NotificationMessage<string>>(new NotificationMessage<string>(this, Input, dataFilePath, "OpenDataFile"));
            }
        }

        /// <summary>
        /// Loads new text into the editor of the current pane. When the pane is marked modified,
        /// the user is asked first: OK replaces the text and saves it through SaveFileHandler,
        /// while Cancel keeps the edited text. An unmodified pane gets the new text at once, with
        /// no save. A pane with no content is left alone.
        /// </summary>
        public async void RefreshFileContent(String content)
        {
            if (((ContentControl)this.CurrentPane).Content != null)
            {
                var browser = (((ContentControl)this.CurrentPane).Content as CodeEditor).editorWebBrowser;

                if (browser.CanExecuteJavascriptInMainFrame)
                {
                    if (this.CurrentPane.Header.ToString().Contains("*"))
                    {
                        string message = Resources.EditFileTextChangedMessage;

                        var parameters = new DialogParameters()
                        {
                            Header = CommonResources.Info,
                            Content = message,
                            OkButtonContent = CommonResources.OK,
                            CancelButtonContent = CommonResources.Cancel,
                            Owner = Application.Current.MainWindow,
                            Closed = OnValidateExecuteConfirmClosed
                        };

                        this.OpenConfirmDialog(parameters);

                        if (this.ConfirmDialogFlag)
                        {
                            // The text goes into a single-quoted JavaScript literal, so
                            // EncodeScriptString escapes quotes, backslashes and line breaks
                            // first.
                            browser.EvaluateScriptAsync("set('" + EncodeScriptString(content) + "')");

                            await this.SaveFileHandler(browser);
                        }
                    }
                    else
                    {
                        browser.EvaluateScriptAsync("set('" + EncodeScriptString(content) + "')");
                    }
                }
            }
        }

        /// <summary>
        /// Brings the plot code in the file in line with the three plot checkboxes. With none
        /// ticked, every plot block is removed. Otherwise it checks that an SDTAB table exists and
        /// names the columns the plots need, and shows an alert for any gap. It then adds each
        /// ticked plot line that is not already there and removes each unticked one. Without an
        /// SDTAB table, the user may have one inserted first. The modified state is refreshed at
        /// the end.
        /// </summary>
        private async void AddPlotCodeHandler(Object args)
        {
            var browser = args as ChromiumWebBrowser;
            if (browser == null) { return; }

            // With no box ticked, all three plot blocks are removed and CheckedPlotFlag is
            // cleared, whether or not an SDTAB table exists. This path refreshes the modified
            // state itself and returns early.
            if (!this.CheckedGofPlot && !this.CheckedIndFitPlot && !this.CheckedCorrPlot)
            {
                browser.EvaluateScriptAsync("remove_gof_plot_code()");
                browser.EvaluateScriptAsync("remove_indfit_plot_code()");
                browser.EvaluateScriptAsync("remove_corr_plot_code()");

                browser.EvaluateScriptAsync("scroll_to_end()");

                this.CheckedPlotFlag = false;

                this.CompareFileContent();
                return;
            }

            StringBuilder sb = new StringBuilder();

            // The text is read once here. Every later "already present" check tests this copy, not
            // the text after the inserts below.
            var result = await browser.EvaluateScriptAsync("get()");
            var fileContents = Convert.ToString(result.Result);

            if (RegexHelper.IsMatch(fileContents, PLOT_DATA_PATTERN))
            {
                if (browser.CanExecuteJavascriptInMainFrame)
                {
                    // get_plot_data_column() returns the column text of the plot table. When it is
                    // empty, nothing is inserted or removed and CheckedPlotFlag stays as it was.
                    var resultCol = await browser.EvaluateScriptAsync("get_plot_data_column()");
                    var columnStr = Convert.ToString(resultCol.Result);

                    if (!String.IsNullOrEmpty(columnStr))
                    {
                        // With NOAPPEND, the table must list ID, IPRED, PRED, DV and CWRES itself;
                        // without it only ID, IPRED and CWRES are required. Each name is matched
                        // as a whole word, and the loop stops at the first one missing. For "ID
                        // TIME IPRED CWRES NOAPPEND" the check fails at PRED and the
                        // missing-column alert is shown.
                        if (columnStr.Contains("NOAPPEND"))
                        {
                            String[] items = { "ID", "IPRED", "PRED", "DV", "CWRES" };
                            String pattern = "";
                            bool matchFlag = true;

                            foreach (var x in items)
                            {
                                pattern = @"\b" + x + @"\b";
                                matchFlag = RegexHelper.IsMatch(columnStr, pattern);
                                if (!matchFlag)
                                {
                                    break;
                                }
                            }

                            if (!matchFlag)
                            {
                                var message = string.Format(Resources.LosePlotDataColumn, Environment.NewLine);
                                AlertPlotMessage(message);
                            }
                            else
                            {
                                // MDV is checked only once all required columns are present, and
                                // only as a plain substring, so any column containing the letters
                                // MDV passes.
                                if (!columnStr.Contains("MDV"))
                                {
                                    var message = Resources.LosePlotDataWithMDV;
                                    AlertPlotMessage(message);
                                }
                            }
                        }
                        else
                        {
                            String[] items = { "ID", "IPRED", "CWRES" };
                            String pattern = "";
                            bool matchFlag = true;

                            foreach (var x in items)
                            {
                                pattern = @"\b" + x + @"\b";
                                matchFlag = RegexHelper.IsMatch(columnStr, pattern);
                                if (!matchFlag)
                                {
                                    break;
                                }
                            }

                            if (!matchFlag)
                            {
                                var message = string.Format(Resources.LosePlotDataColumn, Environment.NewLine);
                                AlertPlotMessage(message);
                            }
                            else
                            {
                                if (!columnStr.Contains("MDV"))
                                {
                                    var message = Resources.LosePlotDataWithMDV;
                                    AlertPlotMessage(message);
                                }
                            }
                        }

                        // Check GOF Plot Flag
                        if (this.CheckedGofPlot)
                        {
                            // The alerts above do not stop this part: each ticked plot line is
                            // inserted unless its pattern already matches. The \r\n pairs are
                            // JavaScript escapes inside the literal, so the editor receives real
                            // line breaks. Only the GOF line starts with one, which separates the
                            // block from the text above it.
                            var gofCode = "\\r\\n;; $PLOT GOF XAXIS=TIME\\r\\n";

                            if (!RegexHelper.IsMatch(fileContents, PLOT_ADD_GOF_PATTERN))
                            {
                                browser.EvaluateScriptAsync("insert_plot_code('" + gofCode + "')");
                            }
                        }
                        else
                        {
                            browser.EvaluateScriptAsync("remove_gof_plot_code()");
                        }

                        // Check IndFit Plot Flag
                        if (this.CheckedIndFitPlot)
                        {
                            var indFitCode = ";; $PLOT INDIVIDUAL XAXIS=TIME\\r\\n";

                            if (!RegexHelper.IsMatch(fileContents, PLOT_ADD_INDFIT_PATTERN))
                            {
                                browser.EvaluateScriptAsync("insert_plot_code('" + indFitCode + "')");
                            }
                        }
                        else
                        {
                            browser.EvaluateScriptAsync("remove_indfit_plot_code()");
                        }

                        // Check Corr Plot Flag
                        if (this.CheckedCorrPlot)
                        {
                            // A missing PATAB table only raises an alert, and the correlation line
                            // is still added.
                            if (!RegexHelper.IsMatch(fileContents, PLOT_CORR_PATAB_PATTERN))
                            {
                                var message = string.Format(Resources.LosePatab, Environment.NewLine);
                                AlertPlotMessage(message);
                            }

                            var corrPlotCode = ";; $PLOT CORR\\r\\n";

                            if (!RegexHelper.IsMatch(fileContents, PLOT_ADD_CORR_PATTERN))
                            {
                                browser.EvaluateScriptAsync("insert_plot_code('" + corrPlotCode + "')");
                            }
                        }
                        else
                        {
                            browser.EvaluateScriptAsync("remove_corr_plot_code()");
                        }

                        browser.EvaluateScriptAsync("scroll_to_end()");

                        // CheckedPlotFlag is set even when some alerts were shown.
                        this.CheckedPlotFlag = true;
                    }
                }
            }
            else
            {
                // No SDTAB table exists yet, so the user is asked and OnConfirmClosed records the
                // answer. On OK a full $TABLE line writing ID, TIME, DV, MDV, PRED, IPRED and
                // CWRES to SDTAB is inserted before the plot lines. Cancel inserts nothing, and
                // OnConfirmClosed then leaves CheckedPlotFlag true.
                var parameters = new DialogParameters();
                parameters.Header = CommonResources.Warning;
                parameters.Content = Resources.ExistsPlotCodeMessage;
                parameters.OkButtonContent = CommonResources.OK;
                parameters.CancelButtonContent = CommonResources.Cancel;
                parameters.Closed = OnConfirmClosed;
                parameters.Owner = Application.Current.MainWindow;

                this.OpenConfirmDialog(parameters);

                if (this.ConfirmDialogFlag)
                {
                    var plotDataCode = "\\r\\n$TABLE ID TIME DV MDV PRED IPRED CWRES ONEHEADER NOPRINT NOAPPEND FILE=SDTAB\\r\\n";
                    browser.EvaluateScriptAsync("insert_plot_code('" + plotDataCode + "')");

                    // Same add-or-remove rules as above. Here the GOF line has no leading break,
                    // because the table line just inserted ends with one.
                    if (this.CheckedGofPlot)
                    {
                        var gofCode = ";; $PLOT GOF XAXIS=TIME\\r\\n";

                        if (!RegexHelper.IsMatch(fileContents, PLOT_ADD_GOF_PATTERN))
                        {
                            browser.EvaluateScriptAsync("insert_plot_code('" + gofCode + "')");
                        }
                    }
                    else
                    {
                        browser.EvaluateScriptAsync("remove_gof_plot_code()");
                    }

                    if (this.CheckedIndFitPlot)
                    {
                        var indFitCode = ";; $PLOT INDIVIDUAL XAXIS=TIME\\r\\n";

                        if (!RegexHelper.IsMatch(fileContents, PLOT_ADD_INDFIT_PATTERN))
                        {
                            browser.EvaluateScriptAsync("insert_plot_code('" + indFitCode + "')");
                        }
                    }
                    else
                    {
                        browser.EvaluateScriptAsync("remove_indfit_plot_code()");
                    }

                    if (this.CheckedCorrPlot)
                    {
                        var corrPlotCode = ";; $PLOT CORR\\r\\n";

                        if (!RegexHelper.IsMatch(fileContents, PLOT_ADD_CORR_PATTERN))
                        {
                            browser.EvaluateScriptAsync("insert_plot_code('" + corrPlotCode + "')");
                        }
                    }
                    else
                    {
                        browser.EvaluateScriptAsync("remove_corr_plot_code()");
                    }

                    browser.EvaluateScriptAsync("scroll_to_end()");

                    this.CheckedPlotFlag = true;
                }
            }

            // Refreshes the header "*" and the modified flag after any inserts or removals made
            // above.
            this.CompareFileContent();
        }

        /// <summary>
        /// Rebuilds the checkbox state from the current text. ValidateCheckedPlotFlag sets the
        /// three boxes from existing plot lines, the ticked boxes are counted, and the select-all
        /// label and box follow the count. With GOF and CORR lines present the count is 2, the
        /// label is SelectedItemCount formatted with 2, and select-all is ticked. With none, the
        /// label goes back to SelectedAll and select-all is cleared.
        /// </summary>
        private async void CheckPlotCodeHandler(Object args)
        {
            var browser = args as ChromiumWebBrowser;
            if (browser == null) { return; }

            StringBuilder sb = new StringBuilder();

            var result = await browser.EvaluateScriptAsync("get()");
            var fileContents = Convert.ToString(result.Result);

            ValidateCheckedPlotFlag(fileContents);

            int gcc = 0;
            if (this.CheckedGofPlot)
            {
                gcc = 1;
            }
            int icc = 0;
            if (this.CheckedIndFitPlot)
            {
                icc = 1;
            }
            int rcc = 0;
            if (this.CheckedCorrPlot) { 
                rcc = 1;
            }
            this.CheckedPlotCount = gcc + icc + rcc;

            if (this.CheckedPlotCount == 0)
            {
                this.SelectedAllText = Resources.SelectedAll;
                this.CheckedSelectedAll = false;
            }
            else
            {
                this.SelectedAllText = string.Format(Resources.SelectedItemCount, this.CheckedPlotCount);
                this.CheckedSelectedAll = true;
            }
        }

        /// <summary>
        /// Appends a comment line and a $TABLE line for an SDTAB1.FIT file. The line is built from
        /// the column list that get_data_column() returns, plus MDV, PRED, IPRED and CWRES. If the
        /// text already has an SDTAB table with FIT on the same line, the user must confirm first.
        /// The plot image is switched before any check.
        /// </summary>
        private async void OnlyAddPlotDataCodeHandler(Object args)
        {
            var browser = args as ChromiumWebBrowser;
            if (browser == null) { return; }

            StringBuilder sb = new StringBuilder();

            var commentLineText = "\\r\\n; for diagnostic plots in DRAVOLIO\\r\\n";
            var plotDataString = "";

            var img = (char)int.Parse("&#xe118".Substring(3, 4), NumberStyles.HexNumber);
            this.PlotCodeImage = img.ToString();

            // The lookbehind's .+ cannot cross a line break, so $TABLE, FILE= and the SDTAB...FIT
            // name must all sit on one line to count as an existing table. "$TABLE ID DV
            // FILE=SDTAB1.FIT" matches.
            var sdtabPattern = @"(?<=\$TABLE.+FILE *= *)SDTAB.+?FIT";
            if (RegexHelper.IsMatch(Convert.ToString((await browser.EvaluateScriptAsync("get()")).Result), sdtabPattern))
            {
                var parameters = new DialogParameters();
                parameters.Header = CommonResources.Warning;
                parameters.Content = Resources.ExistsPlotCodeMessage;
                parameters.OkButtonContent = CommonResources.OK;
                parameters.CancelButtonContent = CommonResources.Cancel;
                parameters.Closed = OnConfirmClosed;
                parameters.Owner = Application.Current.MainWindow;

                this.OpenConfirmDialog(parameters);

                if (this.ConfirmDialogFlag)
                {
                    if (browser.CanExecuteJavascriptInMainFrame)
                    {
                        var rStr = Convert.ToString((await browser.EvaluateScriptAsync("get_data_column()")).Result);
                        if (!String.IsNullOrEmpty(rStr))
                        {
                            // Columns given as NAME=DROP or NAME=drop are removed outright, then
                            // any remaining NAME= prefix is cut so only the right-hand name is
                            // kept. For "ID TIME AMT=DOSE DV EVID=DROP" the first step gives "ID
                            // TIME AMT=DOSE DV " and the second gives "ID TIME DOSE DV ". Mixed
                            // case such as Drop is not removed by the first step.
                            var remDropString = new Regex(@"\w+=(DROP|drop)").Replace(rStr, "");
                            var remEqualsString = new Regex(@"\w+=").Replace(remDropString, "");
                            // Only the column part comes from the editor, so only it is escaped.
                            // The fixed tail and the \r\n escapes are already in script form.
                            plotDataString = "$TABLE " + EncodeScriptString(remEqualsString) + " MDV PRED IPRED CWRES ONEHEADER NOPRINT NOAPPEND FILE=SDTAB1.FIT\\r\\n";

                            sb.Append(commentLineText);
                            sb.Append(plotDataString);

                            browser.EvaluateScriptAsync("insert_plot_code('" + sb.ToString() + "')");

                            browser.EvaluateScriptAsync("scroll_to_end()");
                        }
                    }
                }
            }
            else if (browser.CanExecuteJavascriptInMainFrame)
            {
                // Without an existing SDTAB...FIT table, the same lines are inserted with no
                // prompt.
                var rStr = Convert.ToString((await browser.EvaluateScriptAsync("get_data_column()")).Result);
                if (!String.IsNullOrEmpty(rStr))
                {
                    var remDropString = new Regex(@"\w+=(DROP|drop)").Replace(rStr, "");
                    var remEqualsString = new Regex(@"\w+=").Replace(remDropString, "");
                    plotDataString = "$TABLE " + EncodeScriptString(remEqualsString) + " MDV PRED IPRED CWRES ONEHEADER NOPRINT NOAPPEND FILE=SDTAB1.FIT\\r\\n";

                    sb.Append(commentLineText);
                    sb.Append(plotDataString);

                    browser.EvaluateScriptAsync("insert_plot_code('" + sb.ToString() + "')");

                    browser.EvaluateScriptAsync("scroll_to_end()");
                }            
            }

            this.CompareFileContent();
        }

        /// <summary>
        /// Ticks or clears all three plot boxes to match the select-all box. The count is set to 3
        /// or 0, and the label follows it.
        /// </summary>
        private void SelectedAllHandler()
        {
            if (this.CheckedSelectedAll)
            {
                this.CheckedPlotCount = 3;
                this.SelectedAllText = string.Format(Resources.SelectedItemCount, this.CheckedPlotCount);
            }
            else
            {
                this.CheckedPlotCount = 0;
                this.SelectedAllText = Resources.SelectedAll;
                this.CheckedSelectedAll = false;
            }

            this.CheckedGofPlot = this.CheckedSelectedAll;
            this.CheckedIndFitPlot = this.CheckedSelectedAll;
            this.CheckedCorrPlot = this.CheckedSelectedAll;
        }

        /// <summary>
        /// Keeps the count and the select-all label in step with one plot checkbox. args must be
        /// the CheckBox itself, and its Opacity cast to int is the step: a box at full opacity
        /// counts 1, and one below 1.0 counts 0. Reaching 3 ticks select-all; falling to 0 or below
        /// restores the SelectedAll label and clears it. Example: with 2 ticked, ticking this box
        /// gives 3 and ticks select-all.
        /// </summary>
        private void SelectedGofHandler(object args)
        {
            var ctlSending = (CheckBox)args;

            if ((bool)ctlSending.IsChecked)
            {
                this.CheckedPlotCount = this.CheckedPlotCount + (int)ctlSending.Opacity;

                if (this.CheckedPlotCount >= 3)
                {
                    this.CheckedSelectedAll = true;
                }
                this.SelectedAllText = string.Format(Resources.SelectedItemCount, this.CheckedPlotCount);
            }
            else
            {
                this.CheckedPlotCount = this.CheckedPlotCount - (int)ctlSending.Opacity;

                if (this.CheckedPlotCount > 0)
                {
                    this.SelectedAllText = string.Format(Resources.SelectedItemCount, this.CheckedPlotCount);
                }
                else
                {
                    this.SelectedAllText = Resources.SelectedAll;
                    this.CheckedSelectedAll = false;
                }
            }
        }

        /// <summary>
        /// Same counting rules as SelectedGofHandler, for the individual-fit box.
        /// </summary>
        private void SelectedIndFitHandler(object args)
        {
            var ctlSending = (CheckBox)args;

            if ((bool)ctlSending.IsChecked)
            {
                this.CheckedPlotCount = this.CheckedPlotCount + (int)ctlSending.Opacity;

                if (this.CheckedPlotCount >= 3)
                {
                    this.CheckedSelectedAll = true;
                }
                this.SelectedAllText = string.Format(Resources.SelectedItemCount, this.CheckedPlotCount);
            }
            else
            {
                this.CheckedPlotCount = this.CheckedPlotCount - (int)ctlSending.Opacity;

                if (this.CheckedPlotCount > 0)
                {
                    this.SelectedAllText = string.Format(Resources.SelectedItemCount, this.CheckedPlotCount);
                }
                else
                {
                    this.SelectedAllText = Resources.SelectedAll;
                    this.CheckedSelectedAll = false;
                }
            }
        }

        /// <summary>
        /// Same counting rules as SelectedGofHandler, for the correlation box.
        /// </summary>
        private void SelectedCorrHandler(object args)
        {
            var ctlSending = (CheckBox)args;

            if ((bool)ctlSending.IsChecked)
            {
                this.CheckedPlotCount = this.CheckedPlotCount + (int)ctlSending.Opacity;

                if (this.CheckedPlotCount >= 3)
                {
                    this.CheckedSelectedAll = true;
                }
                this.SelectedAllText = string.Format(Resources.SelectedItemCount, this.CheckedPlotCount);
            }
            else
            {
                this.CheckedPlotCount = this.CheckedPlotCount - (int)ctlSending.Opacity;

                if (this.CheckedPlotCount > 0)
                {
                    this.SelectedAllText = string.Format(Resources.SelectedItemCount, this.CheckedPlotCount);
                }
                else
                {
                    this.SelectedAllText = Resources.SelectedAll;
                    this.CheckedSelectedAll = false;
                }
            }
        }

        private static String EncodeScriptString(String value)
        {
            if (value == null) { return String.Empty; }
            var sb = new StringBuilder(value.Length);
            foreach (var c in value)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '\'': sb.Append("\\'"); break;
                    case '"': sb.Append("\\\""); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\n': sb.Append("\\n"); break;
                    default:
                        if (c < ' ' || c == '\u2028' || c == '\u2029' || c == '<' || c == '>')
                        {
                            sb.AppendFormat("\\u{0:x4}", (int)c);
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Shows an error dialog with a single OK button. The caller carries on whatever the user
        /// does.
        /// </summary>
        private void AlertPlotMessage(string message)
        {
            var parameters = new DialogParameters()
            {
                Header = CommonResources.Error,
                Content = message,
                OkButtonContent = CommonResources.OK,
                Owner = Application.Current.MainWindow
            };

            this.OpenAlertDialog(parameters);
        }

        /// <summary>
        /// Stores the current path in Editor.SelectedFilePath, then opens a fixed 487 by 311 dialog
        /// holding a new CopyModel view, with no maximize or minimize button and no resizing.
        /// </summary>
        private void CopyModelHandler()
        {
            Editor.SelectedFilePath = this.CurrentFilePath;

            var content = new CopyModel();

            var dialog = new DialogWindow();
            dialog.WindowHeight = 311;
            dialog.WindowWidth = 487;
            dialog.HideMaximizeButton = true;
            dialog.HideMinimizeButton = true;
            dialog.WindowHeader = Resources.CopyModel;
            dialog.WindowContent = content;
            dialog.CanResize = ResizeMode.NoResize;

            OpenWindow(dialog);
        }

        /// <summary>
        /// Stamps the local current time, as yyyy-MM-dd HH:mm:ss, on the modify-time attribute of
        /// the first ext-workflow element whose resolved path equals filePath exactly. The root
        /// must have project and workflows elements, and the matching element a modify-time
        /// attribute, because Element and Attribute return null when absent and the chained calls
        /// would then throw. With no match, the document is left unchanged.
        /// </summary>
        private void UpateModelNodeWithRealPath(XDocument manifestDocument, String filePath)
        {
            IEnumerable<XElement> extWorkflows = manifestDocument.Root.Element("project").Element("workflows").Elements("ext-workflow");
            if (extWorkflows.Count() > 0)
            {
                foreach (XElement extWorkflow in extWorkflows)
                {
                    if (LinqToXmlHelper.GetRealPathWithElementAttrs(extWorkflow).Equals(filePath))
                    {
                        extWorkflow.Attribute("modify-time").SetValue((DateTime.Now).ToString("yyyy-MM-dd HH:mm:ss"));
                        break;
                    }
                }
            }
        }
    }
}
