/*
 * Backs one NONMEM code editor tab whose text lives in a CefSharp-hosted web editor page. The view
 * model talks to that page only through named JavaScript calls such as create, get,
 * insert_plot_code and the remove_* functions. Opening a file escapes its lines into a create()
 * call, and saving reads the text back with get() and writes it to disk. CurrentFileContent is the
 * saved baseline, and CompareFileContent checks the live editor text against it to mark the tab as
 * unsaved. Plot checkboxes add or remove ";; $PLOT" comment lines. Run makes sure the file is
 * saved, switches the terminal to the file's folder, then either sends a run command or opens the
 * Modules dialog at a chosen submodule.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using CefSharp;
using CefSharp.Wpf;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using DravoLio.Managers;
using DravoLio.Services;
using DravoLio.Utilities.Helpers;
using DravoLio.Views;
using DravoLio.Views.Pojo;
using NGettext;
using NGettext.Wpf;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace DravoLio.ViewModels
{
    /// <summary>
    /// NONMEMDocumentViewModel.cs : NONMEM代码编辑器VM类
    /// </summary>
    /// <version>1.0</version>
    public class NONMEMDocumentViewModel : DocumentViewModelBase, IDocument
    {
        #region enum

        /// <summary>
        /// NONMEM 代码运行方式
        /// </summary>
        public enum NONMEMRunMode
        {
            /// <summary>
            /// Each Description holds the menu text for a run mode. Run maps every value in its
            /// switch either to a terminal command (WFN, PsN) or to a Modules submodule index, so a
            /// new value needs a matching case there or it falls into the empty default.
            /// </summary>
            [Description("WFN 运行")]
            WFN,
            [Description("WFN Bootstrap 运行")]
            WFN_Bootstrap,
            [Description("PsN 运行")]
            PsN,
            [Description("PsN VPC 运行")]
            PsN_VPC,
            [Description("PsN NPC 运行")]
            PsN_NPC,
            [Description("PsN Bootstrap 运行")]
            PsN_Bootstrap,
            [Description("PsN Scm 运行")]
            PsN_Scm,
            [Description("PsN Sse 运行")]
            PsN_Sse,
            [Description("PsN Linearize 运行")]
            PsN_Linearize,
            [Description("PsN Sir 运行")]
            PsN_Sir,
            [Description("PsN Frem 运行")]
            PsN_Frem,
            [Description("PsN Crossval 运行")]
            PsN_Crossval,
            [Description("PsN Mimp 运行")]
            PsN_Mimp,
            [Description("PsN Resmod 运行")]
            PsN_Resmod,
            [Description("PsN Cdd 运行")]
            PsN_Cdd,
            [Description("PsN Qa 运行")]
            PsN_Qa,
            [Description("PsN Runrecord 运行")]
            PsN_Runrecord
        }

        #endregion

        #region 常量

        /// <summary>
        /// 编辑器地址文件路径
        /// </summary>
        private const String ADDRESS_FILE_PATH = "Views/Web/Editor/index.html";

        /// <summary>
        /// 已绘图标 Glyph Code
        /// </summary>
        private const String CONTAINS_PLOT_GLYPH_CODE = "&#xe118;";

        /// <summary>
        /// 未绘图标 Glyph Code
        /// </summary>
        private const String NOT_CONTAINS_PLOT_GLYPH_CODE = "&#xe11e;";

        /// <summary>
        /// 文件类型过滤器
        /// </summary>
        private const String FILTER = "NONMEM 代码文件（*.ctl）|*.ctl|NONMEM 代码文件（*.mod）|*.mod";

        /// <summary>
        /// PLOT 数据正则表达式
        /// </summary>
        private const String PLOT_DATA_PATTERN = "(?<=\\$TABLE[\\s\\S\\n]+?FILE *= *)SDTAB.*";

        /// <summary>
        /// 添加 GOF 绘图代码 正则表达式
        /// </summary>
        private const String PLOT_ADD_GOF_PATTERN = ";; *\\$PLOT GOF.+";

        /// <summary>
        /// 添加 IndFit 绘图代码 正则表达式
        /// </summary>
        private const String PLOT_ADD_INDFIT_PATTERN = ";; *\\$PLOT INDIVIDUAL.+";

        /// <summary>
        /// 自动打开数据文件
        /// </summary>
        private const String AUTO_OPEN_DATA_FILE_PATTERN = "((?<=\\$DATA\\s+\\').+?(?=\\')|(?<=\\$DATA\\s+\\\").+?(?=\\\")|(?<=\\$DATA\\s+)\\b[\\w\\.]+\\b)";

        /// <summary>
        /// 添加  协变量筛选图 正则表达式
        /// </summary>
        private const String PLOT_ADD_CORR_PATTERN = ";; *\\$PLOT CORR.+";

        /// <summary>
        /// 协变量筛选图 文件 PATAB 正则表达式
        /// </summary>
        private const String PLOT_CORR_PATAB_PATTERN = "(?<=\\$TABLE[\\s\\S\\n]+?FILE *= *)PATAB.*";

        /// <summary>
        /// 协变量筛选图 文件 CATAB 正则表达式
        /// </summary>
        private const String PLOT_CORR_CATAB_PATTERN = "(?<=\\$TABLE[\\s\\S\\n]+?FILE *= *)CATAB.*";

        /// <summary>
        /// 协变量筛选图 文件 Cotab 正则表达式
        /// </summary>
        private const String PLOT_CORR_COTAB_PATTERN = "(?<=\\$TABLE[\\s\\S\\n]+?FILE *= *)COTAB.*";

        /// <summary>
        /// 协变量筛选图 文件 PATAB_SimplePattern 正则表达式
        /// </summary>
        private const String PLOT_CORR_PATAB_SIMPLE_PATTERN = "PATAB\\d*";

        #endregion

        #region 构造函数

        /// <summary>
        /// Init only writes backing fields and InitCommands only builds commands, so nothing here
        /// touches Browser. Browser must be assigned by the view before Open or OpenFile, because
        /// both of them return false while it is null.
        /// </summary>
        public NONMEMDocumentViewModel()
        {
            Init();
            InitCommands();
        }

        #endregion

        #region 成员属性

        /// <summary>
        /// CefSharp 浏览器
        /// </summary>
        public ChromiumWebBrowser Browser { get; set; }

        /// <summary>
        /// Written only by the dialog Closed handlers below. Run reads it right after opening the
        /// save-and-run confirmation to decide whether to save and continue or to stop.
        /// </summary>
        public Boolean ValidateFlag { get; set; }

        /// <summary>
        /// Baseline text for change detection. It is set on open and after each successful save,
        /// and CompareFileContent compares the live editor text against it.
        /// </summary>
        public String CurrentFileContent { get; set; }

        /// <summary>
        /// Taken from the file extension in OpenFile and left empty for a blank document. A WFN run
        /// lowercases it into the NMCTL variable.
        /// </summary>
        public String CurrentFileSuffix { get; set; }

        /// <summary>
        /// 编辑器地址
        /// </summary>
        public String Address => AppDomain.CurrentDomain.BaseDirectory + ADDRESS_FILE_PATH;

        /// <summary>
        /// Backs SaveFileIsEnabled. It is true while the editor holds changes that have not been
        /// written: Open and CompareFileContent set it, and every save path clears it.
        /// </summary>
        private Boolean _saveFileIsEnabled;
        /// <summary>
        /// 标记文件是否已保存，是否只读
        /// </summary>
        public Boolean SaveFileIsEnabled
        {
            get => _saveFileIsEnabled;
            set
            {
                _saveFileIsEnabled = value;
                // The change notification uses the property name as a literal string, so renaming
                // the property also means updating this string. The same holds for every property
                // below.
                OnPropertyChanged("SaveFileIsEnabled");
            }
        }

        /// <summary>
        /// Always holds one of the two glyph constants. ValidateContainsPlotCode switches it
        /// depending on whether any ";; $PLOT" line was found.
        /// </summary>
        private String _plotGlyphCode;
        /// <summary>
        /// 文件是否含有绘图代码,已绘图标
        /// </summary>
        public String PlotGlyphCode
        {
            get => _plotGlyphCode;
            set
            {
                _plotGlyphCode = value;
                OnPropertyChanged("PlotGlyphCode");
            }
        }

        /// <summary>
        /// Label of the select-all checkbox. It reads "全选" when no plot is chosen and "已选择 {0} 项"
        /// with the current count otherwise.
        /// </summary>
        private String _selectedAllText;
        /// <summary>
        /// 更新
        /// </summary>
        public String SelectedAllText
        {
            get => _selectedAllText;
            set
            {
                _selectedAllText = value;
                OnPropertyChanged("SelectedAllText");
            }
        }

        private Boolean _checkedSelectAll;

        /// <summary>
        /// Select-all state. SelectedAllHandler branches on it, and the per-plot handlers set it
        /// true once the count reaches 3 or false once it drops to 0.
        /// </summary>
        public Boolean CheckedSelectAll
        {
            get => _checkedSelectAll;
            set 
            {
                _checkedSelectAll = value;
                OnPropertyChanged("CheckedSelectAll");
            }
        }

        private Boolean _checkedGofPlot;

        /// <summary>
        /// True when a GOF plot line should be present. It is set from the file text on open and by
        /// select-all, and AddPlotCodeHandler turns it into an insert or a remove call.
        /// </summary>
        public Boolean CheckedGofPlot
        {
            get => _checkedGofPlot;
            set
            {
                _checkedGofPlot = value;
                OnPropertyChanged("CheckedGofPlot");
            }
        }

        private Boolean _checkedIndFitPlot;

        public Boolean CheckedIndFitPlot
        {
            get => _checkedIndFitPlot;
            set
            {
                _checkedIndFitPlot = value;
                OnPropertyChanged("CheckedIndFitPlot");
            }
        }

        private Boolean _checkedCorrPlot;

        public Boolean CheckedCorrPlot
        {
            get => _checkedCorrPlot;
            set
            {
                _checkedCorrPlot = value;
                OnPropertyChanged("CheckedCorrPlot");
            }
        }

        private Int32 _checkedPlotCount;

        /// <summary>
        /// Number of plot checkboxes currently chosen. The checkbox handlers change it step by
        /// step, and CheckPlotCodeHandler recomputes it from the three Checked flags.
        /// </summary>
        public Int32 CheckedPlotCount
        {
            get => _checkedPlotCount;
            set
            {
                _checkedPlotCount = value;
                OnPropertyChanged("CheckedPlotCount");
            }
        }

        /// <summary>
        /// True after plot code has been inserted or found in the file, and false after all plot
        /// code is removed or none is found.
        /// </summary>
        private Boolean _checkedPlotFlag;
        /// <summary>
        /// 绘图选择框是否被选中 
        /// </summary>
        public Boolean CheckedPlotFlag
        {
            get => _checkedPlotFlag;
            set
            {
                _checkedPlotFlag = value;
                OnPropertyChanged("CheckedPlotFlag");
            }
        }

        private Boolean _corrPlotEnabled;
        /// <summary>
        /// Gates the correlation plot. ValidateContainsPlotCode sets it from whether the text
        /// mentions PATAB, and select-all leaves CheckedCorrPlot alone while it is false.
        /// </summary>
        public Boolean CorrPlotEnabled
        {
            get => _corrPlotEnabled;
            set
            {
                _corrPlotEnabled = value;
                OnPropertyChanged("CorrPlotEnabled");
            }
        }
        #endregion

        #region 命令属性

        /// <summary>
        /// 保存文件命令
        /// </summary>
        public RelayCommand SaveFileCommand { get; set; }

        /// <summary>
        /// 文本造成更改命令
        /// </summary>
        public RelayCommand<object> TextChangedCommand { get; set; }

        /// <summary>
        /// 撤销命令
        /// </summary>
        public RelayCommand UndoCommand { get; set; }

        /// <summary>
        /// 重做命令
        /// </summary>
        public RelayCommand RedoCommand { get; set; }

        /// <summary>
        /// 复制命令
        /// </summary>
        public RelayCommand CopyCommand { get; set; }

        /// <summary>
        /// 剪切命令
        /// </summary>
        public RelayCommand CutCommand { get; set; }

        /// <summary>
        /// 粘贴命令
        /// </summary>
        public RelayCommand PasteCommand { get; set; }

        /// <summary>
        /// 查找命令
        /// </summary>
        public RelayCommand FindCommand { get; set; }

        /// <summary>
        /// 注释命令
        /// </summary>
        public RelayCommand CommentCommand { get; set; }

        /// <summary>
        /// 运行模型命令
        /// </summary>
        public RelayCommand WfnExecuteCommand { get; set; }

        /// <summary>
        /// This PsN run takes no argument. The RelayCommand&lt;object&gt; run commands below
        /// receive the menu event args, which Run uses to close the split-button dropdown that
        /// fired them.
        /// </summary>
        public RelayCommand PsnExecuteCommand { get; set; }

        public RelayCommand<object> PsnVpcExecuteCommand { get; set; }

        public RelayCommand<object> PsnNpcExecuteCommand { get; set; }

        public RelayCommand<object> WfnBootstrapExecuteCommand { get; set; }

        public RelayCommand<object> PsnBootstrapExecuteCommand { get; set; }

        public RelayCommand<object> PsnScmExecuteCommand { get; set; }

        public RelayCommand<object> PsnSseExecuteCommand { get; set; }

        public RelayCommand<object> PsnLinearizeExecuteCommand { get; set; }

        public RelayCommand<object> PsnSirExecuteCommand { get; set; }

        public RelayCommand<object> PsnFremExecuteCommand { get; set; }

        public RelayCommand<object> PsnCrossvalExecuteCommand { get; set; }

        public RelayCommand<object> PsnMimpExecuteCommand { get; set; }

        public RelayCommand<object> PsnResmodExecuteCommand { get; set; }

        public RelayCommand<object> PsnCddExecuteCommand { get; set; }

        public RelayCommand<object> PsnQaExecuteCommand { get; set; }

        /// <summary>
        /// 打开数据文件 命令
        /// </summary>
        public RelayCommand OpenDataFileCommand { get; set; }

        /// <summary>
        /// Re-reads the editor text and syncs the plot checkboxes and their count with it.
        /// </summary>
        public RelayCommand CheckPlotCodeCommand { get; set; }

        /// <summary>
        /// Applies the plot checkbox choices to the editor text.
        /// </summary>
        public RelayCommand AddPlotCodeCommand { get; set; }

        public RelayCommand SelectedAllCommand { get; set; }

        /// <summary>
        /// Each per-plot command gets the CheckBox itself. The handler reads its IsChecked and
        /// Opacity.
        /// </summary>
        public RelayCommand<object> SelectedGofCommand { get; set; }

        public RelayCommand<object> SelectedIndFitCommand { get; set; }

        /// <summary>
        /// 复制模型 命令
        /// </summary>
        public RelayCommand CopyModelCommand { get; set; }

        /// <summary>
        /// Opens Modules at the run-record submodule (index 13) through Run.
        /// </summary>
        public RelayCommand<object> PsnRunrecordExecuteCommand { get; set; }

        public RelayCommand<object> SelectedCorrCommand { get; set; }

        /// <summary>
        /// Asks the editor page to select all of its text.
        /// </summary>
        public RelayCommand SelectedAllTextCommand { get; set; }

        /// <summary>
        /// Asks the editor page to jump to a line, through skipLineNumber().
        /// </summary>
        public RelayCommand SkipLineNumberCommand { get; set; }

        #endregion

        #region IDocument members

        /// <summary>
        /// 打开空白文件
        /// </summary>
        /// <param name="header"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public Boolean Open(string header, object[] args = null)
        {
            // Guard: without a browser there is no editor to create, so the tab reports failure to
            // its caller.
            if (Browser == null) return false;

            // A blank document has no path, suffix or baseline text. It starts as Fixed_Saved but
            // with saving enabled, so it can be saved right away, which goes through the Save
            // dialog.
            Header = header;
            DisplayPath = "";
            CurrentFileSuffix = "";
            CurrentFileContent = "";
            SaveFileIsEnabled = true;
            DocumentState = DocumentPaneState.Fixed_Saved;

            // The editor theme follows the application theme: 'vs-dark' for Dark and 'vs' for
            // everything else.
            if (EnvironmentManager.DravolioEnvironment.CurrrentTheme == Theme.Dark)
            {
                // ExecuteScriptAsyncWhenPageLoaded holds the call until the editor page has
                // loaded. create(theme, content) here gets empty content.
                Browser.ExecuteScriptAsyncWhenPageLoaded("create('vs-dark','')");
            }
            else
            {
                Browser.ExecuteScriptAsyncWhenPageLoaded("create('vs','')");
            }

            return true;
        }

        /// <summary>
        /// 打开文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public Boolean OpenFile(String filePath, object[] args)
        {
            // Same guard as Open: there is no browser, so there is no editor.
            if (Browser == null) return false;

            // A freshly opened file counts as saved, so saving stays disabled until
            // CompareFileContent sees a change.
            Header = Path.GetFileName(filePath);
            SaveFileIsEnabled = false;
            AbsoluteFilePath = filePath;
            DisplayPath = filePath;

            // The file is read twice. ReadTextFile supplies the baseline text and the plot
            // checkbox state, while File.ReadAllLines below supplies the lines sent to the editor.
            CurrentFileContent = FileHelper.ReadTextFile(filePath);
            ValidateContainsPlotCode(CurrentFileContent);

            CurrentFileSuffix = FileHelper.GetFileExtension(filePath);

            // Builds the text of a single-quoted JavaScript string literal. Each backslash is
            // doubled and each ' becomes \', and lines are joined with the two-character sequences
            // \r\n so that the literal decodes to CRLF line breaks. For example, $DATA 'a\b.csv'
            // becomes $DATA \'a\\b.csv\'\r\n.
            String fileContent = "";
            string[] fileContentLines = File.ReadAllLines(filePath);
            if (fileContentLines != null)
            {
                foreach (var fileContentLine in fileContentLines)
                {
                    String contentLine = fileContentLine;
                    if (fileContentLine.Contains("'"))
                    {
                        // Backslashes are doubled before quotes are escaped. Doing it the other
                        // way round would double the backslash just added in front of each quote.
                        contentLine = fileContentLine.Replace("\\", "\\\\").Replace("'", "\\'");
                    }
                    else
                    {
                        contentLine = fileContentLine.Replace("\\", "\\\\");
                    }
                    fileContent += contentLine + "\\r\\n";

                }
            }           

            // AutoOpenDataFile gets the raw lines, not the escaped text, and it runs before the
            // editor is created.
            if (GlobalOptions.AutoOpenDataInCtlChecked)
            {
                AutoOpenDataFile(fileContentLines);
            }
            // 加载编辑器
            if (EnvironmentManager.DravolioEnvironment.CurrrentTheme == Theme.Dark)
            {
                // The escaped content is placed directly between the quotes of the create() call,
                // so the escaping above must match JavaScript string rules.
                Browser.ExecuteScriptAsyncWhenPageLoaded("create('vs-dark','" + fileContent + "')");
            }
            else
            {
                Browser.ExecuteScriptAsyncWhenPageLoaded("create('vs','" + fileContent + "')");
            }

            return true;
        }

        /// <summary>
        /// 关闭视图
        /// </summary>
        /// <returns></returns>
        public Boolean Close()
        {
            // Lets the editor page clean up through close() first. The browser is then
            // force-closed only if it was initialized, so a browser that never started is not
            // touched.
            Browser.ExecuteScriptAsyncWhenPageLoaded("close()");

            if (Browser.IsBrowserInitialized)
            {
                Browser.GetBrowser().CloseBrowser(true);
            }

            return true;
        }

        /// <summary>
        /// 另存为文件处理
        /// </summary>
        public async void SaveAsFileHandler()
        {
            // Save As always writes UTF-8, while a plain save of a file that already has a path
            // uses Encoding.Default.
            Encoding encoding = Encoding.UTF8;
            var saveFileDialog = DialogHelper.GetInstance().SaveFileDialog(FILTER);
            // The suggested file name is the tab header with every '*' removed and trailing spaces
            // trimmed.
            saveFileDialog.FileName = Header.Replace("*", "").TrimEnd();
            var showDialog = saveFileDialog.ShowDialog();
            if (showDialog == true)
            {
                Header = Path.GetFileName(saveFileDialog.FileName);
                AbsoluteFilePath = saveFileDialog.FileName;

                // The header and path are updated before this check, but the file is only written
                // when the editor frame can run scripts. The text comes back from get() and
                // becomes the new baseline.
                if (Browser.CanExecuteJavascriptInMainFrame)
                {
                    var jsResult = await Browser.EvaluateScriptAsync("get()");
                    var fileContents = Convert.ToString(jsResult.Result);
                    CurrentFileContent = fileContents;
                    FileHelper.WriteToTextFile(AbsoluteFilePath, fileContents, encoding);
                }

                // Saving is disabled afterwards and the header is stripped of '*' again.
                // DisplayPath and DocumentState are left unchanged.
                SaveFileIsEnabled = false;
                Header = Header.Replace("*", "").TrimEnd();
            }
        }
        #endregion

        #region 命令处理

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // Writes backing fields directly, so no PropertyChanged fires during construction. The
            // select-all label starts with the translated "全选", and the correlation plot starts
            // enabled.
            DocType = DocumentType.NONMEM;
            _plotGlyphCode = NOT_CONTAINS_PLOT_GLYPH_CODE;
            _selectedAllText = Translation._("全选");
            _checkedGofPlot = false;
            _checkedIndFitPlot = false;
            _checkedCorrPlot = false;
            _corrPlotEnabled = true;
        }

        /// <summary>
        /// 初始化命令
        /// </summary>
        private void InitCommands()
        {
            // Parameterless commands bind straight to their handlers. Commands typed as object
            // forward the binding parameter, which is a KeyEventArgs, a menu routed event or a
            // CheckBox depending on the command.
            SaveFileCommand = new RelayCommand(SaveFileHandler);
            TextChangedCommand = new RelayCommand<object>(x => TextChangedHandler(x));

            UndoCommand = new RelayCommand(UndoHandler);
            RedoCommand = new RelayCommand(RedoHandler);
            CopyCommand = new RelayCommand(CopyHandler);
            CutCommand = new RelayCommand(CutHandler);
            PasteCommand = new RelayCommand(PasteHandler);
            FindCommand = new RelayCommand(FindHandler);
            CommentCommand = new RelayCommand(CommentHandler);

            SelectedAllTextCommand = new RelayCommand(SelectedAllTextHandler);
            SkipLineNumberCommand = new RelayCommand(SkipLineNumberHandler);

            WfnExecuteCommand = new RelayCommand(WfnExecuteHandler);
            WfnBootstrapExecuteCommand = new RelayCommand<object>(x => WfnBoostrapExecuteHandler(x));

            PsnExecuteCommand = new RelayCommand(PsnExecuteHandler);
            PsnVpcExecuteCommand = new RelayCommand<object>(x => PsnVpcExecuteHandler(x));
            PsnNpcExecuteCommand = new RelayCommand<object>(x => PsnNpcExecuteHandler(x));
            PsnBootstrapExecuteCommand = new RelayCommand<object>(x => PsnBoostrapExecuteHandler(x));
            PsnScmExecuteCommand = new RelayCommand<object>(x => PsnScmExecuteHandler(x));
            PsnSseExecuteCommand = new RelayCommand<object>(x => PsnSseExecuteHandler(x));
            PsnLinearizeExecuteCommand = new RelayCommand<object>(x => PsnLinearizeExecuteHandler(x));
            PsnSirExecuteCommand = new RelayCommand<object>(x => PsnSirExecuteHandler(x));
            PsnFremExecuteCommand = new RelayCommand<object>(x => PsnFremExecuteHandler(x));
            PsnCrossvalExecuteCommand = new RelayCommand<object>(x => PsnCrossvalExecuteHandler(x));
            PsnMimpExecuteCommand = new RelayCommand<object>(x => PsnMimpExecuteHandler(x));
            PsnResmodExecuteCommand = new RelayCommand<object>(x => PsnResmodExecuteHandler(x));
            PsnCddExecuteCommand = new RelayCommand<object>(x => PsnCddExecuteHandler(x));
            PsnQaExecuteCommand = new RelayCommand<object>(x => PsnQaExecuteHandler(x));

            OpenDataFileCommand = new RelayCommand(OpenDataFileHandler);

            CopyModelCommand = new RelayCommand(CopyModelHandler);

            PsnRunrecordExecuteCommand = new RelayCommand<object>(x => PsnRunrecordExecuteHandler(x));

            CheckPlotCodeCommand = new RelayCommand(CheckPlotCodeHandler);
            AddPlotCodeCommand = new RelayCommand(AddPlotCodeHandler);
            SelectedAllCommand = new RelayCommand(SelectedAllHandler);
            SelectedGofCommand = new RelayCommand<object>(x => SelectedGofHandler(x));
            SelectedIndFitCommand = new RelayCommand<object>(x => SelectedIndFitHandler(x));
            SelectedCorrCommand = new RelayCommand<object>(x => SelectedCorrHandler(x));
        }

        /// <summary>
        /// 保存文件处理
        /// </summary>
        private async void SaveFileHandler()
        {
            // async void wrapper so the command can start the save. Run awaits SaveFileAsync
            // directly so it can check the outcome.
            await SaveFileAsync();
        }

        /// <summary>
        /// Has two paths. A document with a path is written in place, and one without a path first
        /// asks for a location through the Save dialog.
        /// </summary>
        private async Task SaveFileAsync()
        {
            Encoding encoding = Encoding.UTF8;

            if (!string.IsNullOrEmpty(AbsoluteFilePath))
            {
                // An existing file is written with Encoding.Default, and a newly chosen path keeps
                // the UTF-8 set above.
                encoding = Encoding.Default;
                // If the editor frame cannot run scripts, nothing is written and the document
                // state stays as it was.
                if (Browser.CanExecuteJavascriptInMainFrame)
                {
                    var jsResult = await Browser.EvaluateScriptAsync("get()");
                    var fileContents = Convert.ToString(jsResult.Result);
                    FileHelper.WriteToTextFile(AbsoluteFilePath, fileContents, encoding);
                    CurrentFileContent = fileContents;

                    DocumentState = DocumentPaneState.Fixed_Saved;
                    SaveFileIsEnabled = false;
                }
            }
            else
            {
                // Same filter and header-derived name as Save As. If the dialog is cancelled,
                // AbsoluteFilePath stays empty, so ValidateIsSaved still reports false afterwards.
                var saveFileDialog = DialogHelper.GetInstance().SaveFileDialog(FILTER);
                saveFileDialog.FileName = Header.Replace("*", "").TrimEnd();
                var showDialog = saveFileDialog.ShowDialog();
                if (showDialog == true)
                {
                    Header = Path.GetFileName(saveFileDialog.FileName);
                    DisplayPath = saveFileDialog.FileName;
                    AbsoluteFilePath = saveFileDialog.FileName;

                    if (Browser.CanExecuteJavascriptInMainFrame)
                    {
                        var jsResult = await Browser.EvaluateScriptAsync("get()");
                        var fileContents = Convert.ToString(jsResult.Result);
                        FileHelper.WriteToTextFile(AbsoluteFilePath, fileContents, encoding);
                        CurrentFileContent = fileContents;
                    }

                    // Once the dialog is accepted, the document is marked Fixed_Saved and saving
                    // is disabled.
                    DocumentState = DocumentPaneState.Fixed_Saved;
                    SaveFileIsEnabled = false;
                }
            }
        }

        /// <summary>
        /// 添加绘图代码处理
        /// </summary>
        private async void AddPlotCodeHandler()
        {
            // Without a browser there is no editor to edit, so the handler does nothing.
            if (Browser == null) return;
            // With nothing checked, the handler asks the page to strip all three kinds of plot
            // lines, scrolls to the end, clears CheckedPlotFlag and re-runs change detection, then
            // returns without reading the text.
            if (!CheckedGofPlot && !CheckedIndFitPlot && !CheckedCorrPlot)
            {
                Browser.EvaluateScriptAsync("remove_gof_plot_code()");
                Browser.EvaluateScriptAsync("remove_indfit_plot_code()");
                Browser.EvaluateScriptAsync("remove_corr_plot_code()");
                Browser.EvaluateScriptAsync("scroll_to_end()");
                CheckedPlotFlag = false;
                CompareFileContent();

                return;
            }
            // This snapshot is used for every duplicate check below. Insertions made in this call
            // do not show up in it.
            var jsResult = await Browser.EvaluateScriptAsync("get()");
            var fileContents = Convert.ToString(jsResult.Result);

            // PLOT_DATA_PATTERN matches the text after a FILE= that comes somewhere after $TABLE,
            // when that text starts with SDTAB. For example, "$TABLE ID IPRED NOAPPEND
            // FILE=SDTAB1" matches "SDTAB1".
            if (RegexHelper.IsMatch(fileContents, PLOT_DATA_PATTERN))
            {
                if (Browser.CanExecuteJavascriptInMainFrame)
                {
                    // get_plot_data_column() returns the $TABLE column text. If it comes back
                    // empty, nothing is inserted or removed and CheckedPlotFlag keeps its value.
                    var jsTableColumnResult = await Browser.EvaluateScriptAsync("get_plot_data_column()");
                    var fileTableColumn = Convert.ToString(jsTableColumnResult.Result);
                    //分析表的列是否正确
                    if (!string.IsNullOrEmpty(fileTableColumn))
                    {
                        // The required column list depends on NOAPPEND. With NOAPPEND all five
                        // names must appear, and without it only ID, IPRED and CWRES are checked.
                        if (fileTableColumn.Contains("NOAPPEND"))
                        {
                            string[] columns = new string[] { "ID", "IPRED", "PRED", "DV", "CWRES" };
                            string pattern = "";
                            var containInTableResult = true;

                            foreach (var column in columns)
                            {
                                // The \b word boundaries stop partial matches, so "IPRED" does not
                                // satisfy the check for "PRED". The loop stops at the first column
                                // that is missing.
                                pattern = "\\b" + column + "\\b";
                                containInTableResult = RegexHelper.IsMatch(fileTableColumn, pattern);
                                if (!containInTableResult)
                                {
                                    break;
                                }
                            }

                            // Both alerts are only informational. Plot code is inserted below
                            // whether or not a column is missing.
                            if (!containInTableResult)
                            {
                                string alertMessage = Translation._("请确保 SDTAB 中输出 ID IPRED PRED DV CWRES CIWRES NPDE (PK 模型请输出 MDV 以保证诊断图正确)");
                                this.PopupAlertUI(alertMessage, "信息");
                            }
                            else if (!fileTableColumn.Contains("MDV"))
                            {
                                string alertMessage = Translation._("建议输出 MDV 以保证 PK 诊断图正确");
                                this.PopupAlertUI(alertMessage, "信息");
                            }
                        }
                        else
                        {
                            // Same whole-word scan as in the NOAPPEND case, with the shorter list.
                            string[] columns = new string[] { "ID", "IPRED", "CWRES" };
                            string pattern = "";
                            var containInTableResult = true;
                            foreach (var column in columns)
                            {
                                pattern = "\\b" + column + "\\b";
                                containInTableResult = RegexHelper.IsMatch(fileTableColumn, pattern);
                                if (!containInTableResult)
                                {
                                    break;
                                }
                            }

                            if (!containInTableResult)
                            {
                                // This message puts Environment.NewLine into the {0} placeholder,
                                // splitting it over two lines.
                                string alertMessage = string.Format(Translation._("请确保 SDTAB 中输出 ID IPRED PRED DV CWRES CIWRES NPDE  {0}(PK 模型请输出 MDV 以保证诊断图正确)"), Environment.NewLine);
                                this.PopupAlertUI(alertMessage, "信息");
                            }
                            else if (!fileTableColumn.Contains("MDV"))
                            {
                                string alertMessage = Translation._("建议您输出 MDV 以保证 PK 诊断图正确");
                                this.PopupAlertUI(alertMessage, "信息");
                            }

                        }

                        //添加GOF图
                        if (CheckedGofPlot)
                        {
                            // Written with \r\n as two-character sequences because it is placed
                            // inside a single-quoted JavaScript literal. This GOF line also starts
                            // with a break, unlike the IndFit and CORR lines.
                            string gofPlotCode = "\\r\\n;; $PLOT GOF XAXIS=TIME\\r\\n";
                            // PLOT_ADD_GOF_PATTERN only needs ";;", optional spaces, "$PLOT GOF"
                            // and then at least one more character. Any existing GOF line,
                            // whatever follows, stops a second one from being inserted.
                            var containsGofPlotCodeInFile = RegexHelper.IsMatch(fileContents, PLOT_ADD_GOF_PATTERN);
                            if (!containsGofPlotCodeInFile)
                            {
                                // These EvaluateScriptAsync calls are not awaited, so the handler
                                // keeps going without waiting for the page to confirm each
                                // insertion.
                                Browser.EvaluateScriptAsync("insert_plot_code('" + gofPlotCode + "')");
                            }
                        }
                        else
                        {
                            Browser.EvaluateScriptAsync("remove_gof_plot_code()");
                        }

                        //添加IndFit图
                        if (CheckedIndFitPlot)
                        {
                            // Same pattern as GOF, using PLOT_ADD_INDFIT_PATTERN for ";; $PLOT
                            // INDIVIDUAL".
                            string indFitPlotCode = ";; $PLOT INDIVIDUAL XAXIS=TIME\\r\\n";
                            var containsIndFitPlotCodeInFile = RegexHelper.IsMatch(fileContents, PLOT_ADD_INDFIT_PATTERN);
                            if (!containsIndFitPlotCodeInFile)
                            {
                                Browser.EvaluateScriptAsync("insert_plot_code('" + indFitPlotCode + "')");
                            }
                        }
                        else
                        {
                            Browser.EvaluateScriptAsync("remove_indfit_plot_code()");
                        }

                        //添加协变量筛选图图
                        if (CheckedCorrPlot)
                        {
                            // PLOT_CORR_PATAB_PATTERN looks for FILE=PATAB after a $TABLE. If it
                            // is missing, the user is warned, but the CORR line is still inserted.
                            var containsPATABInFile = RegexHelper.IsMatch(fileContents, PLOT_CORR_PATAB_PATTERN);
                            if (!containsPATABInFile)
                            {
                                string alertMessage = String.Format(Translation._("请输出 PATAB 文件以保证协变量筛选图正确"), Environment.NewLine);
                                this.PopupAlertUI(alertMessage, "信息");
                            }

                            // The CORR line has no arguments, but the duplicate pattern still
                            // needs at least one character after "$PLOT CORR".
                            string corrPlotCode = ";; $PLOT CORR\\r\\n";
                            var containsCorrPlotCodeInFile = RegexHelper.IsMatch(fileContents, PLOT_ADD_CORR_PATTERN);
                            if (!containsCorrPlotCodeInFile)
                            {
                                Browser.EvaluateScriptAsync("insert_plot_code('" + corrPlotCode + "')");
                            }
                        }
                        else
                        {
                            Browser.EvaluateScriptAsync("remove_corr_plot_code()");
                        }

                        // Scrolls to where the plot lines were added, and the flag records that
                        // plot code is now present.
                        Browser.EvaluateScriptAsync("scroll_to_end()");
                        CheckedPlotFlag = true;
                    }
                }
            }
            else
            {
                // With no SDTAB table, the handler offers to append one. It continues only on
                // confirmation, and the table column checks are skipped on this path.
                var exactResult = this.PopupConfirmUI(Translation._("代码中没有输出 SDTAB 表格，点击 '确定' 按钮自动添加 TABLE 代码。"), "信息");
                if (exactResult)
                {
                    // The table file name reuses the first number found in the model's short name.
                    // For "run12" the pattern \d+\.?\d* gives "12", so the table uses
                    // FILE=SDTAB12, and a name without digits gives plain FILE=SDTAB.
                    var fileShortName = FileHelper.GetFileShortName(AbsoluteFilePath);
                    var pattern = @"\d+\.?\d*";
                    var digitalInFile = RegexHelper.IsMatch(fileShortName, pattern);
                    string number = string.Empty;
                    if (digitalInFile)
                    {
                        number = RegexHelper.GetMatchValue(fileShortName, pattern);
                    }

                    // The added $TABLE already lists ID, TIME, DV, MDV, PRED, IPRED, CWRES and
                    // CIWRES with NOAPPEND, so it covers the column check used on the other path.
                    var tableCode = "\\r\\n$TABLE ID TIME DV MDV PRED IPRED CWRES CIWRES ONEHEADER NOPRINT NOAPPEND FILE=SDTAB" + number + "\\r\\n";
                    Browser.EvaluateScriptAsync("insert_plot_code('" + tableCode + "')");

                    if (CheckedGofPlot)
                    {
                        // Spaced as "XAXIS = TIME" here and "XAXIS=TIME" above. Both satisfy the
                        // duplicate patterns because those only require text after the plot
                        // keyword.
                        string gofPlotCode = ";; $PLOT GOF XAXIS = TIME\\r\\n";
                        var containsGofPlotCodeInFile = RegexHelper.IsMatch(fileContents, PLOT_ADD_GOF_PATTERN);
                        if (!containsGofPlotCodeInFile)
                        {
                            Browser.EvaluateScriptAsync("insert_plot_code('" + gofPlotCode + "')");
                        }
                    }
                    else
                    {
                        Browser.EvaluateScriptAsync("remove_gof_plot_code()");
                    }

                    if (CheckedIndFitPlot)
                    {
                        string indFitPlotCode = ";; $PLOT INDIVIDUAL XAXIS = TIME\\r\\n";
                        var containsIndFitPlotCodeInFile = RegexHelper.IsMatch(fileContents, PLOT_ADD_INDFIT_PATTERN);
                        if (!containsIndFitPlotCodeInFile)
                        {
                            Browser.EvaluateScriptAsync("insert_plot_code('" + indFitPlotCode + "')");
                        }
                    }
                    else
                    {
                        Browser.EvaluateScriptAsync("remove_indfit_plot_code()");
                    }

                    if (CheckedCorrPlot)
                    {
                        string corrPlotCode = ";; $PLOT CORR\\r\\n";
                        var containsCorrPlotCodeInFile = RegexHelper.IsMatch(fileContents, PLOT_ADD_CORR_PATTERN);
                        if (!containsCorrPlotCodeInFile)
                        {
                            Browser.EvaluateScriptAsync("insert_plot_code('" + corrPlotCode + "')");
                        }
                    }
                    else
                    {
                        Browser.EvaluateScriptAsync("remove_corr_plot_code()");
                    }

                    // Same finish as the SDTAB path. If the user declines the table, neither the
                    // scroll nor the flag change happens.
                    Browser.EvaluateScriptAsync("scroll_to_end()");
                    CheckedPlotFlag = true;
                }
            }

            // Runs on every path past the early return, so any text changed by the inserts or
            // removals can mark the tab unsaved.
            CompareFileContent();
        }

        /// <summary>
        /// 文本造成更改处理
        /// </summary>
        /// <param name="args"></param>
        private void TextChangedHandler(object args)
        {
            // The argument is expected to be the editor's KeyEventArgs.
            var keyEventArgs = args as KeyEventArgs;
            CompareFileContent();
            // CompareFileContent is async void and is not awaited, so the state checked here is
            // the one from before that comparison finishes. The key event is marked handled only
            // while the document still counts as saved.
            if (DocumentState == DocumentPaneState.Unfixed_Saved || DocumentState == DocumentPaneState.Fixed_Saved)
            {
                keyEventArgs.Handled = true;
            }
        }

        /// <summary>
        /// 撤销处理 
        /// </summary>
        public async void UndoHandler()
        {
            // undo() runs in the page only when the frame can execute scripts. Change detection
            // runs in either case.
            if (Browser.CanExecuteJavascriptInMainFrame)
            {
                await Browser.EvaluateScriptAsync("undo()");
            }

            CompareFileContent();
        }

        /// <summary>
        /// 重做处理
        /// </summary>
        public async void RedoHandler()
        {
            if (Browser.CanExecuteJavascriptInMainFrame)
            {
                await Browser.EvaluateScriptAsync("redo()");
            }

            CompareFileContent();
        }

        /// <summary>
        /// 复制处理
        /// </summary>
        public void CopyHandler()
        {
            // Copy, cut and paste use CefSharp's built-in browser commands instead of page
            // scripts, and then re-check for changes.
            Browser.CopyCommand.Execute(null);
            CompareFileContent();
        }

        /// <summary>
        /// 剪切处理
        /// </summary>
        public void CutHandler()
        {
            Browser.CutCommand.Execute(null);
            CompareFileContent();
        }

        /// <summary>
        /// 粘贴处理
        /// </summary>
        public void PasteHandler()
        {
            Browser.PasteCommand.Execute(null);
            CompareFileContent();
        }

        /// <summary>
        /// 保存处理
        /// </summary>
        public void SaveHandler()
        {
            // Public entry points that forward Save and Save As requests to the private handlers.
            SaveFileHandler();
        }

        /// <summary>
        /// 另存为处理
        /// </summary>
        public void SaveAsHandler()
        {
            SaveAsFileHandler();
        }

        /// <summary>
        /// 查找
        /// </summary>
        private async void FindHandler()
        {
            // Opens the editor page's find function. The text does not change, so change detection
            // is not run.
            if (Browser.CanExecuteJavascriptInMainFrame)
            {
               await Browser.EvaluateScriptAsync("find()");
            }
        }

        /// <summary>
        /// 注释
        /// </summary>
        private async void CommentHandler()
        {
            if (Browser.CanExecuteJavascriptInMainFrame)
            {
                // comment() toggles comments in the page's editor, which changes the text, so
                // change detection follows.
                await Browser.EvaluateScriptAsync("comment()");
            }

            CompareFileContent();
        }

        /// <summary>
        /// Selecting text does not change it, so there is no change detection here.
        /// </summary>
        private async void SelectedAllTextHandler()
        {
            if (Browser.CanExecuteJavascriptInMainFrame)
            {
                await Browser.EvaluateScriptAsync("selectAll()");
            }
        }

        private async void SkipLineNumberHandler()
        {
            if (Browser.CanExecuteJavascriptInMainFrame)
            {
                await Browser.EvaluateScriptAsync("skipLineNumber()");
            }
        }

        /// <summary>
        /// 打开数据文件 处理
        /// </summary>
        private async void OpenDataFileHandler()
        {
            // Reads the data file name from the page through get_data_filename() and applies the
            // same $DATA pattern that AutoOpenDataFile uses.
            if (Browser.CanExecuteJavascriptInMainFrame)
            {
                var jsResult = await Browser.EvaluateScriptAsync("get_data_filename()");
                var dataFileResult = Convert.ToString(jsResult.Result);

                if (RegexHelper.IsMatch(dataFileResult, AUTO_OPEN_DATA_FILE_PATTERN))
                {
                    // AUTO_OPEN_DATA_FILE_PATTERN takes the text after "$DATA" and whitespace: the
                    // content of single or double quotes, or else a run of word characters and
                    // dots. For "$DATA data1.csv IGNORE=@" it gives "data1.csv".
                    string dataFileShortName = RegexHelper.GetMatchValue(dataFileResult, AUTO_OPEN_DATA_FILE_PATTERN);
                    // The data file is always resolved relative to the model file's folder by
                    // joining with a backslash. An absolute name in $DATA would be appended to
                    // that folder too.
                    string dataFileName = Path.GetDirectoryName(AbsoluteFilePath) + "\\" + dataFileShortName;

                    //打开数据文件 
                    DispatcherHelper.UIDispatcher.Invoke(() =>
                    {
                        // Opened on the UI dispatcher at Send priority. Unlike AutoOpenDataFile,
                        // this call does not pass a document type or target area.
                        DocumentDispatcher.OpenDocument(dataFileName);
                    }, DispatcherPriority.Send);
                }
            }
        }

        /// <summary>
        /// WFN 运行处理
        /// </summary>
        private void WfnExecuteHandler()
        {
            // Plain WFN and PsN runs pass no args, so Run skips the dropdown-closing step.
            Run(NONMEMRunMode.WFN);
        }

        /// <summary>
        /// PsN 运行处理
        /// </summary>

        private void PsnExecuteHandler()
        {
            Run(NONMEMRunMode.PsN);
        }


        /// <summary>
        /// WFN Bootstrap 运行处理
        /// </summary>
        /// <param name="args"></param>
        private void WfnBoostrapExecuteHandler(object args)
        {
            // Each handler below only picks a run mode and passes the menu event args on to Run.
            Run(NONMEMRunMode.WFN_Bootstrap, args);
        }

        /// <summary>
        ///PsN VPC 运行处理
        /// </summary>
        /// <param name="args"></param>
        private void PsnVpcExecuteHandler(object args)
        {
            Run(NONMEMRunMode.PsN_VPC, args);
        }

        /// <summary>
        /// PsN NPC 运行处理
        /// </summary>
        /// <param name="args"></param>
        private void PsnNpcExecuteHandler(object args)
        {
            Run(NONMEMRunMode.PsN_NPC, args);
        }

        /// <summary>
        /// PsN Bootstrap 运行处理
        /// </summary>
        /// <param name="args"></param>
        private void PsnBoostrapExecuteHandler(object args)
        {
            Run(NONMEMRunMode.PsN_Bootstrap, args);
        }

        /// <summary>
        /// PsN Scm 运行处理
        /// </summary>
        /// <param name="args"></param>
        private void PsnScmExecuteHandler(object args)
        {
            Run(NONMEMRunMode.PsN_Scm, args);
        }

        /// <summary>
        /// PsN Sse 运行处理
        /// </summary>
        /// <param name="args"></param>
        private void PsnSseExecuteHandler(object args)
        {
            Run(NONMEMRunMode.PsN_Sse, args);
        }

        /// <summary>
        /// PsN Linearize 运行处理
        /// </summary>
        /// <param name="args"></param>
        private void PsnLinearizeExecuteHandler(object args)
        {
            Run(NONMEMRunMode.PsN_Linearize, args);
        }

        /// <summary>
        /// PsN Sir 运行处理
        /// </summary>
        /// <param name="args"></param>
        private void PsnSirExecuteHandler(object args)
        {
            Run(NONMEMRunMode.PsN_Sir, args);
        }

        /// <summary>
        /// PsN Frem 运行处理
        /// </summary>
        /// <param name="args"></param>
        private void PsnFremExecuteHandler(object args)
        {
            Run(NONMEMRunMode.PsN_Frem, args);
        }

        /// <summary>
        /// PsN Crossval 运行处理
        /// </summary>
        /// <param name="args"></param>
        private void PsnCrossvalExecuteHandler(object args)
        {
            Run(NONMEMRunMode.PsN_Crossval, args);
        }

        /// <summary>
        /// PsN Mimp 运行处理
        /// </summary>
        /// <param name="args"></param>
        private void PsnMimpExecuteHandler(object args)
        {
            Run(NONMEMRunMode.PsN_Mimp, args);
        }

        /// <summary>
        /// PsN Resmod 运行处理
        /// </summary>
        /// <param name="args"></param>
        private void PsnResmodExecuteHandler(object args)
        {
            Run(NONMEMRunMode.PsN_Resmod, args);
        }

        /// <summary>
        /// PsN Cdd 运行处理
        /// </summary>
        /// <param name="args"></param>
        private void PsnCddExecuteHandler(object args)
        {
            Run(NONMEMRunMode.PsN_Cdd, args);
        }

        /// <summary>
        /// PsN Qa 运行处理
        /// </summary>
        /// <param name="args"></param>
        private void PsnQaExecuteHandler(object args)
        {
            Run(NONMEMRunMode.PsN_Qa, args);
        }

        private void PsnRunrecordExecuteHandler(object args)
        {
            Run(NONMEMRunMode.PsN_Runrecord, args);
        }

        /// <summary>
        /// The static Editor.SelectedFilePath is set first so the CopyModel dialog can find the
        /// source model. The dialog is then built on the UI dispatcher at Send priority.
        /// </summary>
        private void CopyModelHandler()
        {
            Editor.SelectedFilePath = AbsoluteFilePath;
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                var copyModel = new CopyModel();

                // A fixed 487 by 311 dialog without minimize, maximize or resizing.
                var dialogWindow = new DialogWindow();
                dialogWindow.WindowHeight = 311;
                dialogWindow.WindowWidth = 487;
                dialogWindow.HideMaximizeButton = true;
                dialogWindow.HideMinimizeButton = true;
                dialogWindow.WindowHeader = Translation._("复制模型");
                dialogWindow.WindowContent = copyModel;
                dialogWindow.CanResize = ResizeMode.NoResize;
                OpenWindow(dialogWindow);

            },DispatcherPriority.Send);
        }

        /// <summary>
        /// Recomputes the checkbox state from the live editor text instead of the opened file. Each
        /// Checked flag adds 1, so GOF plus CORR gives a count of 2 and the label "已选择 2 项".
        /// </summary>
        private async void CheckPlotCodeHandler()
        {
            var jsResult = await Browser.EvaluateScriptAsync("get()");
            var fileContents = Convert.ToString(jsResult.Result);
            ValidateContainsPlotCode(fileContents);

            int gofChecked = 0;
            if (CheckedGofPlot)
                gofChecked = 1;

            int indFitChecked = 0;
            if (CheckedIndFitPlot)
                indFitChecked = 1;

            int corrChecked = 0;
            if (CheckedCorrPlot)
                corrChecked = 1;

            CheckedPlotCount = gofChecked + indFitChecked + corrChecked;

            // A count of 0 clears select-all and restores the "全选" label. Any positive count turns
            // select-all on, even when not every plot is checked.
            if (CheckedPlotCount == 0)
            {
                SelectedAllText = Translation._("全选");
                CheckedSelectAll = false;
            }
            else
            {
                SelectedAllText = String.Format(Translation._("已选择 {0} 项"), CheckedPlotCount);
                CheckedSelectAll = true;
            }
                          
        }

        /// <summary>
        /// Acts on whatever CheckedSelectAll already holds when the command runs.
        /// </summary>
        private void SelectedAllHandler()
        {
            if (CheckedSelectAll == true)
            {
                if (CorrPlotEnabled)
                {
                    // The full count is 3 when the correlation plot is enabled and 2 otherwise,
                    // because select-all then skips CORR.
                    CheckedPlotCount = 3;
                }
                else
                {
                    CheckedPlotCount = 2;
                } 

                SelectedAllText = String.Format(Translation._("已选择 {0} 项"), CheckedPlotCount);
            }
            else
            {
                CheckedPlotCount = 0;
                SelectedAllText = Translation._("全选");
                CheckedSelectAll = false;
            }

            // GOF and IndFit always follow the select-all state. CORR follows it only while
            // enabled and otherwise keeps its current value.
            CheckedGofPlot = CheckedSelectAll;
            CheckedIndFitPlot = CheckedSelectAll;

            if (CorrPlotEnabled)
                CheckedCorrPlot = CheckedSelectAll;
        }

        private void SelectedGofHandler(object args)
        {
            // The command parameter is the CheckBox itself. Its IsChecked is read after the click
            // has changed it.
            var chekboxEvent = args as CheckBox;

            if (chekboxEvent.IsChecked == true)
            {
                // The step is the checkbox Opacity cast to int, which truncates. An Opacity of 1.0
                // counts as 1, and anything below 1, such as 0.5, adds or removes 0.
                CheckedPlotCount += (int)chekboxEvent.Opacity;

                // Reaching 3 turns select-all on. When CORR is disabled the count stops at 2, so
                // checking boxes one by one never turns it on.
                if (CheckedPlotCount >= 3)
                {
                    CheckedSelectAll = true;
                }

                SelectedAllText = String.Format(Translation._("已选择 {0} 项"), CheckedPlotCount);
            }
            else
            {
                CheckedPlotCount -= (int)chekboxEvent.Opacity;
                
                // Dropping to 0 resets the label to "全选" and clears select-all. Any positive count
                // just refreshes the number.
                if(CheckedPlotCount > 0)
                    SelectedAllText = String.Format(Translation._("已选择 {0} 项"), CheckedPlotCount);
                else
                {
                    SelectedAllText = Translation._("全选");
                    CheckedSelectAll = false;
                }
            }
        }

        /// <summary>
        /// Same counting as the GOF handler, applied to the IndFit checkbox.
        /// </summary>
        private void SelectedIndFitHandler(object args)
        {
            var chekboxEvent = args as CheckBox;

            if (chekboxEvent.IsChecked == true)
            {
                CheckedPlotCount += (int)chekboxEvent.Opacity;

                if (CheckedPlotCount >= 3)
                {
                    CheckedSelectAll = true;
                }

                SelectedAllText = String.Format(Translation._("已选择 {0} 项"), CheckedPlotCount);
            }
            else
            {
                CheckedPlotCount -= (int)chekboxEvent.Opacity;
                if (CheckedPlotCount > 0)
                    SelectedAllText = String.Format(Translation._("已选择 {0} 项"), CheckedPlotCount);
                else
                {
                    SelectedAllText = Translation._("全选");
                    CheckedSelectAll = false;
                }
            }
        }

        /// <summary>
        /// Same counting as the GOF handler, applied to the CORR checkbox.
        /// </summary>
        private void SelectedCorrHandler(object args)
        {
            var chekboxEvent = args as CheckBox;

            if (chekboxEvent.IsChecked == true)
            {
                CheckedPlotCount += (int)chekboxEvent.Opacity;

                if (CheckedPlotCount >= 3)
                {
                    CheckedSelectAll = true;
                }

                SelectedAllText = String.Format(Translation._("已选择 {0} 项"), CheckedPlotCount);
            }
            else
            {
                CheckedPlotCount -= (int)chekboxEvent.Opacity;
                
                if (CheckedPlotCount > 0)
                    SelectedAllText = String.Format(Translation._("已选择 {0} 项"), CheckedPlotCount);
                else
                {
                    SelectedAllText = Translation._("全选");
                    CheckedSelectAll = false;
                }
            }
        }

        /// <summary>
        /// 检查文件内容是否与打开文件时一致来修改显示内容已经保存状态
        /// </summary>
        private async void CompareFileContent()
        {
            // Does nothing when the frame cannot run scripts, so the saved state is left as it
            // was.
            if (Browser.CanExecuteJavascriptInMainFrame)
            {
                var jsResult = await Browser.EvaluateScriptAsync("get()");
                var fileContents = Convert.ToString(jsResult.Result);

                // Only ever marks the document unsaved. Editing back to the original text does not
                // clear the mark, and only a save resets it.
                if (!fileContents.Equals(CurrentFileContent))
                {
                    DocumentState = DocumentPaneState.Fixed_UnSaved;
                    SaveFileIsEnabled = true;
                }
            }
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 验证文件是否已保存
        /// </summary>
        private Boolean ValidateIsSaved()
        {
            // A document counts as saved only if it has a path and its state is neither
            // Fixed_UnSaved nor Unfixed_Unsaved. A new, unsaved blank document therefore always
            // fails.
            if (string.IsNullOrEmpty(AbsoluteFilePath) || DocumentState == DocumentPaneState.Fixed_UnSaved || DocumentState == DocumentPaneState.Unfixed_Unsaved)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 验证文件打开所在位置是工作目录
        /// </summary>
        private Boolean ValidateInWorkingDirectory()
        {
            // Plain string comparison, so a trailing backslash or a difference in letter case
            // counts as a different directory.
            var absoluteDirectory = Path.GetDirectoryName(AbsoluteFilePath);
            if (EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory != absoluteDirectory)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Empty or null text returns early and leaves every flag as it was.
        /// </summary>
        private void ValidateContainsPlotCode(string fileContent)
        {
            if (String.IsNullOrEmpty(fileContent))
                return;

            // Each checkbox is checked when its ";; $PLOT" comment line already exists in the
            // text.
            CheckedGofPlot = RegexHelper.IsMatch(fileContent, PLOT_ADD_GOF_PATTERN);
            CheckedIndFitPlot = RegexHelper.IsMatch(fileContent, PLOT_ADD_INDFIT_PATTERN);
            CheckedCorrPlot = RegexHelper.IsMatch(fileContent, PLOT_ADD_CORR_PATTERN);

            // Any existing plot line switches to the "contains plot" glyph and sets
            // CheckedPlotFlag. With none, select-all is also cleared.
            if (CheckedGofPlot || CheckedIndFitPlot || CheckedCorrPlot)
            {
                PlotGlyphCode = CONTAINS_PLOT_GLYPH_CODE;
                CheckedPlotFlag = true;
            }
            else
            {
                CheckedSelectAll = false;
                PlotGlyphCode = NOT_CONTAINS_PLOT_GLYPH_CODE;
                CheckedPlotFlag = false;
            }

            // PLOT_CORR_PATAB_SIMPLE_PATTERN is "PATAB" followed by any number of digits,
            // including none. Any occurrence of PATAB anywhere, even inside a comment, enables the
            // correlation plot.
            CorrPlotEnabled = RegexHelper.IsMatch(fileContent, PLOT_CORR_PATAB_SIMPLE_PATTERN);
        }

        /// <summary>
        /// Closed handler that GetDialogParameters attaches to every dialog it builds. Only an
        /// explicit OK (DialogResult true) sets ValidateFlag. Cancel and close both clear it.
        /// </summary>
        private void OnValidateExecuteConfirmClosed(object sender, WindowClosedEventArgs e)
        {
            if (e.DialogResult == true)
            {
                ValidateFlag = true;
            }
            else
            {
                ValidateFlag = false;
            }
        }

        /// <summary>
        /// Same OK and cancel mapping for ValidateFlag, and it also sets CheckedPlotFlag to the
        /// opposite of the answer.
        /// </summary>
        private void OnConfirmClosed(object sender, WindowClosedEventArgs e)
        {
            if (e.DialogResult == true)
            {
                ValidateFlag = true;
                CheckedPlotFlag = false;
            }
            else
            {
                ValidateFlag = false;
                CheckedPlotFlag = true;
            }
        }

        /// <summary>
        /// NONMEM 运行
        /// </summary>
        /// <param name="runMode"></param>
        /// <param name="args"></param>
        private async void Run(NONMEMRunMode runMode, object args = null)
        {
            // Selects the output plot pane before any checks, so this happens even when the run is
            // later abandoned.
            Output.PlotPaneSelected = true;

            // An unsaved or pathless document needs the user's consent first. After OK it is
            // saved, and the run continues only if that save left it with a path and a saved
            // state.
            if (!ValidateIsSaved())
            {
                DialogParameters parameters = GetDialogParameters(Translation._("文件有未保存的修改。"));
                // ValidateFlag is read right after this call, and OnValidateExecuteConfirmClosed
                // sets it when the dialog closes.
                OpenConfirmSaveAndRunDialog(parameters);

                if (ValidateFlag == true)
                {
                    await SaveFileAsync();
                    // Covers a Save dialog that was cancelled or a frame that could not run
                    // scripts. In both cases the run stops quietly.
                    if (!ValidateIsSaved())
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }

            // Taken before the working-directory question. Whatever the answer, the terminal and
            // the stored working directory are switched to this folder below.
            var absoluteDirectory = Path.GetDirectoryName(AbsoluteFilePath);
            if (!ValidateInWorkingDirectory())
            {
                DialogParameters parameters = GetDialogParameters(Translation._("是否将当前打开文件位置设置为工作目录？"));
                OpenConfirmDialog(parameters);
            }

            // Backslashes are doubled before the folder is put into terminal commands. For
            // example, D:\models\run becomes D:\\models\\run.
            var absoluteDir1 = absoluteDirectory.Replace("\\", "\\\\");
            // Builds the drive-switch command. Its length comes from the position of ':' in the
            // application's base directory but is applied to the document's folder. With a base of
            // C:\Tools\ (index 1) and a folder of D:\\models, this gives "D" + ":;" = "D:;".
            string disk = absoluteDir1.Substring(0, AppDomain.CurrentDomain.BaseDirectory.IndexOf(':')) + ":;";
            // Both commands are sent with the "SetCurrentDiretory" token: the drive switch first,
            // then cd. The thread is then blocked for 300 ms before the environment is changed.
            Messenger.Default.Send(new NotificationMessage<string>(this, disk, "SetCurrentDiretory"));

            string cmd = "cd " + absoluteDir1;
            Messenger.Default.Send(new NotificationMessage<string>(this, cmd, "SetCurrentDiretory"));

            //wait for execute cmd
            System.Threading.Thread.Sleep(300);

            #region change current environment and change explorer's working directory for executing;
            // Saves the folder as the default working directory in memory and through
            // EnvironmentManager, and points the file explorer at it.
            EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory = absoluteDirectory;
            EnvironmentManager.UpdateDefaultWorkingDirecotry(absoluteDirectory);
            Explorer.DefaultWorkingDirectory = absoluteDirectory;
            #endregion

            // Menu-driven modes pass the routed event. The RadMenuItem that fired it is found, and
            // its parent RadSplitButton is closed so the dropdown does not stay open over the
            // dialog.
            if (args != null)
            {
                var menuItem = ((RoutedEventArgs)(args as RadRoutedEventArgs)).Source as RadMenuItem;
                RadSplitButton splitButton = menuItem.ParentOfType<RadSplitButton>();
                if (splitButton != null)
                {
                    splitButton.IsOpen = false;
                }
            }

            // WFN and PsN send terminal commands directly. Every other mode sets the static
            // Modules selection and opens the Modules dialog.
            switch (runMode)
            {
                case NONMEMRunMode.WFN:
                    //change envorimental variable for nmui
                    var exeCmd = "set NMCTL=" + CurrentFileSuffix.ToLower();
                    // The NMCTL variable carries the file's extension in lower case. The 300 ms
                    // pause separates it from the nmgo command that follows.
                    Messenger.Default.Send(new NotificationMessage<string>(this, exeCmd, "SetEnvironmentVariable"));
                    System.Threading.Thread.Sleep(300);

                    // nmgo gets the file's short name, and the extension is stored separately on
                    // Editor. The theme name is also sent with "RefreshLstPane" so the list pane
                    // can redraw.
                    var nmguiCmd = "nmgo " + FileHelper.GetFileShortName(AbsoluteFilePath);
                    Editor.WfnRunFileExtension = FileHelper.GetFileExtension(AbsoluteFilePath);
                    Messenger.Default.Send(new NotificationMessage<string>(this, nmguiCmd, "WfnExecute"));
                    Messenger.Default.Send(new NotificationMessage<string>(this, EnvironmentManager.DravolioEnvironment.CurrrentTheme.ToString(), "RefreshLstPane"));
                    break;

                // By the inline comments, module 0 is WFN and submodule 0 its bootstrap.
                case NONMEMRunMode.WFN_Bootstrap:
                    Modules.OutputRunrecordMode = 1;
                    Modules.SelectedModuleIndex = "0"; //0 means wfn;
                    Modules.SelectedSubModuleIndex = "0"; //0 means WFN bootstrap;

                    OpenModulesWindow();

                    break;

                // Brings the terminal pane forward, then sends "execute" with the file name under
                // the "PsnExecute" token.
                case NONMEMRunMode.PsN:
                    Terminal.TerminalPaneSelected = true;
                    string command = "execute " + FileHelper.GetFileName(AbsoluteFilePath);
                    Messenger.Default.Send(new NotificationMessage<string>(this, command, "PsnExecute"));
                    break;

                // The PsN cases number their submodules by enum order, from VPC (0) to Runrecord
                // (13). OutputRunrecordMode is set to 1 in every case.
                case NONMEMRunMode.PsN_VPC:
                    Modules.OutputRunrecordMode = 1;
                    Modules.SelectedSubModuleIndex = "0"; //0 means VPC module

                    // The PsN module sits at index 1 when WFN is enabled, because WFN then takes
                    // index 0, and at index 0 otherwise. Every PsN case repeats this choice.
                    if (EnvironmentManager.DravolioEnvironment.WfnEnabled)
                        Modules.SelectedModuleIndex = "1";
                    else
                        Modules.SelectedModuleIndex = "0";

                    OpenModulesWindow();

                    break;

                case NONMEMRunMode.PsN_NPC:
                    Modules.OutputRunrecordMode = 1;
                    Modules.SelectedSubModuleIndex = "1"; //1 means NPC module;
                    if (EnvironmentManager.DravolioEnvironment.WfnEnabled)
                        Modules.SelectedModuleIndex = "1";
                    else
                        Modules.SelectedModuleIndex = "0";

                    OpenModulesWindow();
                    break;

                case NONMEMRunMode.PsN_Bootstrap:
                    Modules.OutputRunrecordMode = 1;
                    Modules.SelectedSubModuleIndex = "2"; //2 means Bootstrap module;
                    if (EnvironmentManager.DravolioEnvironment.WfnEnabled)
                        Modules.SelectedModuleIndex = "1";
                    else
                        Modules.SelectedModuleIndex = "0";

                    OpenModulesWindow();

                    break;

                // Scm uses submodule 3, and the cases that follow continue in enum order.
                case NONMEMRunMode.PsN_Scm:
                    Modules.OutputRunrecordMode = 1;
                    Modules.SelectedSubModuleIndex = "3";
                    if (EnvironmentManager.DravolioEnvironment.WfnEnabled)
                        Modules.SelectedModuleIndex = "1";
                    else
                        Modules.SelectedModuleIndex = "0";

                    OpenModulesWindow();

                    break;
                case NONMEMRunMode.PsN_Sse:
                    Modules.OutputRunrecordMode = 1;
                    Modules.SelectedSubModuleIndex = "4";
                    if (EnvironmentManager.DravolioEnvironment.WfnEnabled)
                        Modules.SelectedModuleIndex = "1";
                    else
                        Modules.SelectedModuleIndex = "0";

                    OpenModulesWindow();

                    break;

                case NONMEMRunMode.PsN_Linearize:
                    Modules.OutputRunrecordMode = 1;
                    Modules.SelectedSubModuleIndex = "5";
                    if (EnvironmentManager.DravolioEnvironment.WfnEnabled)
                        Modules.SelectedModuleIndex = "1";
                    else
                        Modules.SelectedModuleIndex = "0";

                    OpenModulesWindow();

                    break;

                case NONMEMRunMode.PsN_Sir:
                    Modules.OutputRunrecordMode = 1;
                    Modules.SelectedSubModuleIndex = "6";
                    if (EnvironmentManager.DravolioEnvironment.WfnEnabled)
                        Modules.SelectedModuleIndex = "1";
                    else
                        Modules.SelectedModuleIndex = "0";

                    OpenModulesWindow();

                    break;

                case NONMEMRunMode.PsN_Frem:
                    Modules.OutputRunrecordMode = 1;
                    Modules.SelectedSubModuleIndex = "7";
                    if (EnvironmentManager.DravolioEnvironment.WfnEnabled)
                        Modules.SelectedModuleIndex = "1";
                    else
                        Modules.SelectedModuleIndex = "0";

                    OpenModulesWindow();

                    break;

                case NONMEMRunMode.PsN_Crossval:
                    Modules.OutputRunrecordMode = 1;
                    Modules.SelectedSubModuleIndex = "8";
                    if (EnvironmentManager.DravolioEnvironment.WfnEnabled)
                        Modules.SelectedModuleIndex = "1";
                    else
                        Modules.SelectedModuleIndex = "0";

                    OpenModulesWindow();

                    break;

                case NONMEMRunMode.PsN_Mimp:
                    Modules.OutputRunrecordMode = 1;
                    Modules.SelectedSubModuleIndex = "9";
                    if (EnvironmentManager.DravolioEnvironment.WfnEnabled)
                        Modules.SelectedModuleIndex = "1";
                    else
                        Modules.SelectedModuleIndex = "0";

                    OpenModulesWindow();

                    break;

                case NONMEMRunMode.PsN_Resmod:
                    Modules.OutputRunrecordMode = 1;
                    Modules.SelectedSubModuleIndex = "10";
                    if (EnvironmentManager.DravolioEnvironment.WfnEnabled)
                        Modules.SelectedModuleIndex = "1";
                    else
                        Modules.SelectedModuleIndex = "0";

                    OpenModulesWindow();

                    break;

                case NONMEMRunMode.PsN_Cdd:
                    Modules.OutputRunrecordMode = 1;
                    Modules.SelectedSubModuleIndex = "11";
                    if (EnvironmentManager.DravolioEnvironment.WfnEnabled)
                        Modules.SelectedModuleIndex = "1";
                    else
                        Modules.SelectedModuleIndex = "0";

                    OpenModulesWindow();

                    break;

                case NONMEMRunMode.PsN_Qa:
                    Modules.OutputRunrecordMode = 1;
                    Modules.SelectedSubModuleIndex = "12";
                    if (EnvironmentManager.DravolioEnvironment.WfnEnabled)
                        Modules.SelectedModuleIndex = "1";
                    else
                        Modules.SelectedModuleIndex = "0";

                    OpenModulesWindow();

                    break;

                // Run record is the last submodule, index 13.
                case NONMEMRunMode.PsN_Runrecord:
                    Modules.OutputRunrecordMode = 1;
                    Modules.SelectedSubModuleIndex = "13";
                    if (EnvironmentManager.DravolioEnvironment.WfnEnabled)
                        Modules.SelectedModuleIndex = "1";
                    else
                        Modules.SelectedModuleIndex = "0";

                    OpenModulesWindow();

                    break;

                // Plain WFN and PsN are handled above, so every enum value has its own case and
                // this branch does nothing.
                default:
                    break;
            }
        }
       
        /// <summary>
        /// Each call builds a new set of translated OK/Cancel dialog parameters with the given
        /// message.
        /// </summary>
        private DialogParameters GetDialogParameters(String content)
        {
            DialogParameters parameters = new DialogParameters();
            parameters.Header = Translation._("信息");
            parameters.OkButtonContent = Translation._("确定");
            parameters.CancelButtonContent = Translation._("取消");
            parameters.Content = content;
            // Every dialog built here reports through OnValidateExecuteConfirmClosed, which is how
            // Run learns the answer through ValidateFlag.
            parameters.Closed += OnValidateExecuteConfirmClosed;
            return parameters;
        }


        /// <summary>
        /// The static file name and path are set before the Modules view is constructed, so they
        /// are in place when it is created. Run sets the module indices before calling this.
        /// </summary>
        private void OpenModulesWindow()
        {
            Modules.SelectedFileName = Path.GetFileName(AbsoluteFilePath);
            Modules.SelectedFilePath = AbsoluteFilePath;
            var modules = new Modules();
            var dialogWindow = new DialogWindow();
            dialogWindow.CanResize = ResizeMode.NoResize;
            dialogWindow.WindowHeader = Translation._("NONMEM 命令行工具");
            dialogWindow.WindowContent = modules;
            OpenWindow(dialogWindow);
        }

        /// <summary>
        /// Joins the raw file lines with the same two-character \r\n separator used for the editor,
        /// then searches them for a $DATA file name.
        /// </summary>
        private void AutoOpenDataFile(string[] contentLines)
        {
            String fileContent = ""; 
            if (contentLines != null)
            {
                foreach (var fileContentLine in contentLines)
                {
                    String contentLine = fileContentLine;
                    // A line with a quote only has the quote escaped, and its backslashes are not
                    // doubled.
                    if (fileContentLine.Contains("'"))
                    {
                        contentLine = fileContentLine.Replace("'", "\\'");
                    }
                    else
                    {
                        // A line without quotes that contains ';' is dropped entirely. A $DATA
                        // line with a trailing ";" comment is therefore not searched, and the
                        // first remaining $DATA line wins.
                        if (fileContentLine.Contains(";"))
                        {
                            continue;
                        }
                        else
                        {
                            contentLine = fileContentLine.Replace("\\", "\\\\");
                        }
                    }
                    fileContent += contentLine + "\\r\\n";

                }
            }
            
            // Same $DATA pattern as OpenDataFileHandler. For "$DATA data1.csv IGNORE=@" it yields
            // "data1.csv".
            if (RegexHelper.IsMatch(fileContent, AUTO_OPEN_DATA_FILE_PATTERN))
            {
                string dataFileShortName = RegexHelper.GetMatchValue(fileContent, AUTO_OPEN_DATA_FILE_PATTERN);
                string dataFileName = Path.GetDirectoryName(AbsoluteFilePath) + "\\" + dataFileShortName;
                // The match is joined to the model's folder with a backslash and opened as an Xlsx
                // document in "InputGroupArea". Unlike OpenDataFileHandler, this call does not go
                // through the UI dispatcher.
                DocumentDispatcher.OpenDocument(DocumentType.Xlsx, "InputGroupArea", dataFileName);
            }
        }
        #endregion
    }
}
