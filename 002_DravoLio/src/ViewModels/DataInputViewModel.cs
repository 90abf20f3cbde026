/*
 * Loads tabular data files into a Telerik RadSpreadsheet, tracks edits, and writes them back out,
 * acting as the view model for one data tab. OpenFile is the entry point: it imports the file,
 * then hooks cell-change tracking and applies the current theme. Edits mark the pane header with
 * "*", and the save handlers export the workbook to CSV or XLSX, then restore the plain file name.
 * Save As instead copies the stored file out of the project archive. The CSV and XLSX providers
 * are shared by all of these methods, so encoding settings set by one call stay for the next.
 */
using CookComputing.XmlRpc;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using HtmlAgilityPack;
using DravoLio.Managers;
using DravoLio.Models.Persistent;
using DravoLio.Utilities.Helpers;
using DravoLio.Views;
using DravoLio.Views.Pojo;
using DravoLio.Views.Pojo.ProjectExplorer;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Spreadsheet.Worksheets;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.TextBased.Csv;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using Telerik.Windows.Documents.Spreadsheet.Model;
using Telerik.Windows.Documents.Spreadsheet.PropertySystem;

namespace DravoLio.ViewModels
{
    public class DataInputViewModel : ViewModelBase
    {
        private DataInputManager _dataInputManager;
        /// <summary>
        /// One CSV provider instance serves both import and export, so the Settings.Encoding set by
        /// ImportFile stays in effect until SaveFileHandler sets UTF-8 again before exporting.
        /// </summary>
        private CsvFormatProvider _csvFormatProvider;
        private XlsxFormatProvider _xlsxformatProvider;
        private string _currentFilePath;
        private RadPane _currentPane;
        private string _currentFileName;
        /// <summary>
        /// Set true by Cells_CellPropertyChanged on the first value edit and set false after a
        /// successful save, and each change is copied to Content.SavedFlag.
        /// </summary>
        private bool _currentFileIsSaved;
        /// <summary>
        /// Lets only the first Save As dialog of this instance get a preset initial directory;
        /// later dialogs keep whatever the dialog helper provides.
        /// </summary>
        private bool _isFirstSaveAs = true;
        /// <summary>
        /// When true, a save also checks the saved header row against the column list in the
        /// matching ".masdata" file.
        /// </summary>
        private bool _isExtNonmenResource;

        /// <summary>
        /// Assigned by OpenFile and left in place afterwards.
        /// </summary>
        public RadSpreadsheet Spreadsheet;

        /// <summary>
        /// The Description texts are the Chinese labels for "Save" and "Save As".
        /// </summary>
        public enum DataInputSaveMode
        {
            [Description("保存")]
            Save,
            [Description("另存为")]
            SaveAs
        }
        /// <summary>
        /// Starts at Save, the enum's first value, which matches the Save command created in
        /// LoadCommands.
        /// </summary>
        DataInputSaveMode _saveMode;
        private string _saveGlyph = "&#xe997;";
        string _saveToolTips = Startup.Localization.Languages.Header.Resources.Save;

        ResourceDictionary _resourceDictionary;
        /// <summary>
        /// Builds the providers and commands and loads the pane header templates that
        /// Cells_CellPropertyChanged swaps in later.
        /// </summary>
        public DataInputViewModel()
        {
            _dataInputManager = new DataInputManager();
            _xlsxformatProvider = new XlsxFormatProvider();
            _csvFormatProvider = new CsvFormatProvider();

            LoadCommands();
            _resourceDictionary = new ResourceDictionary()
            {
                Source = new Uri("\\Views\\Resources\\Input_Resources.xaml", UriKind.Relative)
            };
        }
        /// <summary>
        /// Runs once for the type, before any instance exists, so workbook import and export by
        /// format work for every tab.
        /// </summary>
        static DataInputViewModel()
        {
            WorkbookFormatProvidersManager.RegisterFormatProvider(new XlsxFormatProvider());
            WorkbookFormatProvidersManager.RegisterFormatProvider(new CsvFormatProvider());
        }

        public string CurrentFilePath
        {
            get { return _currentFilePath; }
            set
            {
                if (_currentFilePath != value)
                {
                    _currentFilePath = value;
                    OnPropertyChanged("CurrentFilePath");
                }
            }
        }

        public bool IsExtNonmenResource
        {
            get { return _isExtNonmenResource; }
            set
            {
                if (_isExtNonmenResource != value)
                {
                    _isExtNonmenResource = value;
                    OnPropertyChanged("IsExtNonmenResource");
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

        /// <summary>
        /// The getter fills in a default name the first time it is read while empty, without
        /// raising PropertyChanged.
        /// </summary>
        public string CurrentFileName
        {
            get
            {
                if (string.IsNullOrEmpty(_currentFileName))
                {
                    // If Input.MaxTabIndex is 3 at that moment, the name becomes "Untitled-3" and
                    // stays that way until it is set.
                    _currentFileName = "Untitled-" + Input.MaxTabIndex;
                }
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
        /// <summary>
        /// Changing the value raises PropertyChanged and also copies it to Content.SavedFlag, so
        /// both stay in step.
        /// </summary>
        public bool CurrentFileIsSaved
        {
            get { return _currentFileIsSaved; }
            set
            {
                if (_currentFileIsSaved != value)
                {
                    _currentFileIsSaved = value;
                    OnPropertyChanged("CurrentFileIsSaved");
                    Content.SavedFlag = _currentFileIsSaved;
                }
            }
        }
        public string SaveGlyph
        {
            get
            {
                // Takes the four hex digits after "&#x" and turns them into one char. "&#xe997;"
                // gives the substring "e997", parsed as hex. The stored text must keep exactly
                // this shape.
                return ((char)int.Parse(_saveGlyph.Substring(3, 4), System.Globalization.NumberStyles.HexNumber)).ToString();
            }
        }
        public string SaveToolTips => _saveToolTips;
        /// <summary>
        /// Changing the mode swaps in a new SaveFileCommand along with the glyph and tooltip for
        /// that mode; setting the current mode again does nothing.
        /// </summary>
        public DataInputSaveMode SaveMode
        {
            get { return _saveMode; }
            set
            {
                if (_saveMode != value)
                {
                    _saveMode = value;
                    if (_saveMode == DataInputSaveMode.Save)
                    {
                        SaveFileCommand = new RelayCommand<object>(x => { SaveFileHandler(x); }, false);
                        _saveGlyph = "&#xe997;";
                        _saveToolTips = Startup.Localization.Languages.Header.Resources.Save;
                    }
                    else if (_saveMode == DataInputSaveMode.SaveAs)
                    {
                        SaveFileCommand = new RelayCommand<object>(x => { SaveAsFileHandler(x); }, false);
                        _saveGlyph = "&#xf081;";
                        _saveToolTips = Startup.Localization.Languages.Header.Resources.SaveAs;
                    }

                    // The auto-property SaveFileCommand raises no notification, so bindings only
                    // pick up the new command instance because of these explicit calls.
                    OnPropertyChanged("SaveGlyph");
                    OnPropertyChanged("SaveToolTips");
                    OnPropertyChanged("SaveFileCommand");
                }
            }
        }
        public RelayCommand<object> OpenFileCommand { get; set; }
        public RelayCommand<object> SaveFileCommand { get; set; }
        public RelayCommand<object> SaveAsFileCommand { get; set; }
        public RelayCommand<object> FilterCommand { get; set; }
        public RelayCommand ToggleFormulaBarCommand { get; set; }

        #region public
        /// <summary>
        /// 打开文件
        /// </summary>
        /// <param name="spreadsheet">控件</param>
        /// <param name="fileName">文件路径</param>
        public void OpenFile(RadSpreadsheet spreadsheet, string fileName)
        {
            // Stores the control so the view model keeps a reference to the spreadsheet it last
            // opened.
            Spreadsheet = spreadsheet;
            // A file that FileHelper.CheckIsNonmemOutputFile accepts is parsed, rewritten as a
            // styled XLSX file, and that file is imported instead of the original.
            if (FileHelper.CheckIsNonmemOutputFile(fileName))
            {
                FitResultObject[] results = _dataInputManager.ParseFitResultFile(fileName);
                string ignRuleTableFilePath = _dataInputManager.WriteIgnoreRuleFileStyle(results, fileName);
                using (Stream input = new FileStream(ignRuleTableFilePath, FileMode.Open))
                {
                    spreadsheet.Workbook = _xlsxformatProvider.Import(input);
                    Worksheet worksheet = spreadsheet.ActiveWorksheet;
                    // Walks header cells in row 0 from column A and stops at the first empty one;
                    // if A1 is empty, no column is resized.
                    for (int colIndex = 0; !worksheet.Cells[0, colIndex].GetValue().Value.ValueType.Equals(CellValueType.Empty); colIndex++)
                    {
                        ColumnSelection columnSelection = worksheet.Columns[colIndex];
                        var originResult = columnSelection.GetWidth().Value.Value;
                        columnSelection.AutoFitWidth();
                        // Auto-fit may only widen a column: width 100 fitted to 60 goes back to
                        // 100, while a fit to 140 is kept.
                        if (columnSelection.GetWidth().Value.Value < originResult)
                        {
                            columnSelection.SetWidth(new ColumnWidth(originResult, columnSelection.GetWidth().Value.IsCustom));
                        }
                    }

                }
            }
            else
            {
                ImportFile(spreadsheet, fileName);
            }
            // Both branches end here, so tracking and theming are applied to whatever workbook the
            // control now holds.
            AttachToCellPropertyChangedEvent(spreadsheet);
            WorksheetThemeChanged(spreadsheet);
        }
        #endregion

        #region private
        /// <summary>
        /// Creates the initial commands; SaveFileCommand is later replaced whenever SaveMode
        /// changes.
        /// </summary>
        private void LoadCommands()
        {
            OpenFileCommand = new RelayCommand<object>(x => { OpenFileHandler(x); }, false);
            SaveFileCommand = new RelayCommand<object>(x => { SaveFileHandler(x); }, false);
            SaveAsFileCommand = new RelayCommand<object>(x => { SaveAsFileHandler(x); }, false);
            FilterCommand = new RelayCommand<object>(x => { FilterHandler(x); }, false);
            ToggleFormulaBarCommand = new RelayCommand(ToggleFormulaBarHandler, false);
        }
        /// <summary>
        /// 打开文件
        /// </summary>
        /// <param name="args"></param>
        private void OpenFileHandler(object args)
        {
            string dialogFilter = "Data Files (*.csv)|*.csv;";
            var openFiledialog = DialogHelper.GetInstance().OpenFileDialog(dialogFilter);
            if (openFiledialog.ShowDialog() == true)
            {
                // The file is not loaded here; the chosen path goes out through the MvvmLight
                // messenger with the notification "Open" to whoever handles that message.
                Messenger.Default.Send(new NotificationMessage<string>(this, Input, openFiledialog.FileName, "Open"));
            }
        }
        /// <summary>
        /// 保存文件
        /// </summary>
        /// <param name="args"></param>
        public void SaveFileHandler(object args)
        {
            // Passing false leaves out the UTF-8 byte order mark from the exported CSV.
            UTF8Encoding utf8Encoding = new UTF8Encoding(false);
            bool saved = false;
            // Expects the spreadsheet control as the command parameter; any other object makes
            // this null.
            RadSpreadsheet spreadsheet = args as RadSpreadsheet;

            // A tab with no path yet is always saved as CSV through a dialog, whatever its name
            // suggests.
            if (CurrentFilePath == null)
            {
                string dialogFilter = "Csv Files (*.csv)|*.csv";
                var saveFileDialog = DialogHelper.GetInstance().SaveFileDialog(dialogFilter);
                // Removes the edit marker from the suggested name, so "Untitled-3 *" becomes
                // "Untitled-3".
                saveFileDialog.FileName = CurrentFileName.Replace("*", "").TrimEnd();
                if (saveFileDialog.ShowDialog() == true)
                {
                    using (Stream output = new FileStream(saveFileDialog.FileName, FileMode.Create))
                    {
                        _csvFormatProvider.Settings.Encoding = utf8Encoding;
                        _csvFormatProvider.Export(spreadsheet.Workbook, output);
                    }
                    CurrentFilePath = saveFileDialog.FileName;
                    CurrentFileIsSaved = true;
                    saved = true;
                }
            }
            else
            {
                // 判断文件是否已被打开
                if (CheckFileHasAlreadyOpened(CurrentFilePath))
                {
                    DialogParameters dialogParameters = new DialogParameters()
                    {
                        Header = Startup.Localization.Languages.Common.Resources.Info,
                        Content = Startup.Localization.Languages.Input.Resources.FileAlreadyOpenedMessage,
                        OkButtonContent = Startup.Localization.Languages.Common.Resources.OK,
                        Owner = Application.Current.MainWindow
                    };
                    OpenAlertDialog(dialogParameters);
                }
                else
                {
                    // The format comes from the extension of CurrentFileName; any extension other
                    // than .xlsx or .csv writes nothing and leaves saved false.
                    string extensionName = Path.GetExtension(CurrentFileName);
                    if (extensionName.ToLower() == ".xlsx")
                    {
                        using (Stream output = new FileStream(CurrentFilePath, FileMode.Create))
                        {
                            _xlsxformatProvider.Export(spreadsheet.Workbook, output);
                            saved = true;
                        }
                    }
                    else if (extensionName.ToLower() == ".csv")
                    {
                        _csvFormatProvider.Settings.Encoding = utf8Encoding;
                        using (Stream output = new FileStream(CurrentFilePath, FileMode.Create))
                        {
                            _csvFormatProvider.Export(spreadsheet.Workbook, output);
                            saved = true;
                        }
                    }
                }
            }
            // Runs only after a branch that actually wrote the file.
            if (!saved)
            {
                return;
            }
            // Resetting the name and header from the saved path drops the " *" edit marker from
            // the tab.
            CurrentFileName = Path.GetFileName(CurrentFilePath);
            CurrentPane.Header = CurrentFileName;
            // False here means there are no unsaved edits; the next value edit sets it true again.
            CurrentFileIsSaved = false;
            // Reads the expected column names from the ".masdata" file next to the saved file,
            // taken from the name attribute of each child under ext-dataframe-meta/columns.
            if (_isExtNonmenResource)
            {
                // 用于“另作新模型”视图内打开Nonmem数据
                string directory = Path.GetDirectoryName(_currentFilePath);
                string fileName = Path.GetFileNameWithoutExtension(_currentFilePath);
                // For a saved path such as "D:\work\pk.csv" this gives "D:\work\pk.masdata".
                string filePath = directory + "\\" + fileName + ".masdata";
                List<string> columns = new List<string>();
                XmlDocument doc = new XmlDocument();
                doc.Load(filePath);
                XmlNode variableNode = doc.SelectSingleNode("ext-dataframe-meta");
                if (variableNode != null)
                {
                    XmlNode columnsNode = ((XmlElement)variableNode).SelectSingleNode("columns");
                    if (columnsNode != null)
                    {
                        foreach (XmlNode column in columnsNode.ChildNodes)
                        {
                            columns.Add(((XmlElement)column).GetAttribute("name"));
                        }
                    }
                }
                // Only the first row of the used range is compared, as it holds the variable
                // names.
                CellRange usedCellRange = spreadsheet.ActiveWorksheet.UsedCellRange.GetFirstRow();
                // A different count counts as a change at once: 4 header cells against 3 names
                // {ID, TIME, DV} skips the name check.
                bool columnsChanged = usedCellRange.ColumnCount != columns.Count;
                if (!columnsChanged)
                {
                    //变量个数相同
                    int rowIndex = usedCellRange.FromIndex.RowIndex;
                    int colIndex = usedCellRange.FromIndex.ColumnIndex;
                    string value;
                    for (int i = 0; i < columns.Count; i++)
                    {
                        value = spreadsheet.ActiveWorksheet.Cells[rowIndex, colIndex + i].GetValue().Value.RawValue.ToString();
                        // Empty header cells are skipped; with names {ID, TIME, DV}, a header of
                        // ID, TIME, AMT is flagged because AMT is not in the list.
                        if (!string.IsNullOrEmpty(value) && !columns.Contains(value))
                        {
                            //变量有不同
                            columnsChanged = true;
                            break;
                        }
                    }
                }
                if (columnsChanged)
                {
                    // The warning and the follow-up window are raised on the UI dispatcher.
                    DispatcherHelper.UIDispatcher.Invoke(() =>
                    {
                        DialogParameters dialogParameters = new DialogParameters()
                        {
                            Header = Startup.Localization.Languages.Common.Resources.Warning,
                            Content = Startup.Localization.Languages.Input.Resources.ExtNonmenChange,
                            Owner = Application.Current.MainWindow
                        };
                        OpenAlertDialog(dialogParameters);
                        if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
                        {
                            DataImport_NmData dataImport_NmData = new DataImport_NmData();
                            DataImport_NmDataViewModel vm = (DataImport_NmDataViewModel)dataImport_NmData.DataContext;
                            // In project mode the data path and the ".masdata" path are handed to
                            // the NONMEM data import view before it opens in a fixed-size window.
                            vm.UpdateColumns(_currentFilePath, filePath);
                            DialogWindow dialogWindow = new DialogWindow();
                            dialogWindow.WindowHeader = Startup.Localization.Languages.Common.Resources.DataUpdate;
                            dialogWindow.WindowContent = dataImport_NmData;
                            dialogWindow.CanResize = ResizeMode.NoResize;
                            OpenWindow(dialogWindow);
                        }
                    });
                }
            }
        }
        /// <summary>
        /// 判断文件是否已被打开
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns></returns>
        private bool CheckFileHasAlreadyOpened(string path)
        {
            // Starts as true, so any exception from opening the file leaves the result true, even
            // one thrown because the file does not exist.
            bool IsOpen = true;
            try
            {
                // Asking for FileShare.None succeeds only when no other handle has the file open;
                // the stream is closed at once and only the success matters.
                using(FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    IsOpen = false;
                }
            }
            catch(Exception)
            {
            }
            return IsOpen;
        }
        /// <summary>
        /// 另存为文件
        /// </summary>
        /// <param name="args"></param>
        public void SaveAsFileHandler(object args)
        {
            // Both the extension and the base name come from the tab name, not from
            // CurrentFilePath.
            string fileType = Path.GetExtension(CurrentFileName);
            // Keeps only the text before the first dot: "run1.v2.csv" gives "run1", which is then
            // used as a results id.
            string fileName = new FileInfo(CurrentFileName).Name.Split('.')[0];
            // A null result is allowed; the code below then uses the tab name for suggestions and
            // skips the verification check.
            WorkflowPojo pojo = (WorkflowPojo)ProjectExplorer.FindWorkflowPojoByResultsId(fileName);


            Action exportHandle = () =>
            {
                string filter = "All Files (*.*)|*.*";
                if (fileType.ToLower() == ".xlsx")
                {
                    filter = "Xlsx Files (*.xlsx)|*.xlsx";
                }
                else if (fileType.ToLower() == ".csv")
                {
                    filter = "Csv Files (*.csv)|*.csv";
                }

                var saveFileDialog = DialogHelper.GetInstance().SaveFileDialog(filter);

                if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
                {
                    // In project mode the first dialog prefers an "export" folder next to the
                    // project archive and otherwise falls back to the default working directory.
                    if (_isFirstSaveAs)
                    {
                        string exportPath = Path.GetDirectoryName(EnvironmentManager.ZipFilePath) + "\\export";
                        if (Directory.Exists(exportPath))
                        {
                            saveFileDialog.InitialDirectory = exportPath;
                        }
                        else
                        {
                            saveFileDialog.InitialDirectory = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory;
                        }
                        _isFirstSaveAs = false;
                    }
                }
                else
                {
                    if (_isFirstSaveAs)
                    {
                        saveFileDialog.InitialDirectory = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory;
                        _isFirstSaveAs = false;
                    }
                }

                // With a workflow found, its name plus the tab's extension is suggested, such as
                // "ModelA.csv"; otherwise "run1.csv".
                saveFileDialog.FileName = (pojo != null ? Path.GetFileName(pojo.Name) : fileName) + fileType;

                // Only an explicit false result cancels the export.
                if (saveFileDialog.ShowDialog() == false)
                {
                    return;
                }

                // The file is copied out of the project archive's "data/" folder under the tab's
                // file name, so the spreadsheet contents in memory are not what gets written.
                ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, "data/" + Path.GetFileName(CurrentFileName), saveFileDialog.FileName);
            };

            // 如果Verification改变则弹窗确认是否导出
            // 否则直接导出
            if (pojo != null && pojo.Verification != pojo.Results.Verification)
            {
                var dataParameter = new DialogParameters()
                {
                    Header = Startup.Localization.Languages.Common.Resources.Warning,
                    Content = Startup.Localization.Languages.Input.Resources.VerificationDifference,
                    Owner = Application.Current.MainWindow,
                    Closed = (sender, e) =>
                    {
                        // Export runs only when the user confirms the dialog.
                        if (e.DialogResult == true )
                        {
                            exportHandle();
                        }
                    }
                };
                OpenConfirmDialog(dataParameter);
            }
            else
            {
                exportHandle();
            }
            return;
        }
        
        /// <summary>
        /// 弹窗保存确认窗口关闭回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnConfirmClosed(object sender, WindowClosedEventArgs e)
        {
            // A true result sets the flag; false or a null result clears it.
            if (e.DialogResult == true )
            {
                ConfirmDialogFlag = true;
            }
            else
            {
                ConfirmDialogFlag = false;
            }
        }
        /// <summary>
        /// 添加CellPropertyChanged事件
        /// </summary>
        /// <param name="spreadsheet"></param>
        public void AttachToCellPropertyChangedEvent(RadSpreadsheet spreadsheet)
        {
            // Only the active worksheet is subscribed, and each call adds one more subscription.
            spreadsheet.ActiveWorksheet.Cells.CellPropertyChanged += Cells_CellPropertyChanged;
        }
        /// <summary>
        /// 注册CellPropertyChanged事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cells_CellPropertyChanged(object sender, CellPropertyChangedEventArgs e)
        {
            // Only value edits count; style and other property changes do not mark the file.
            if (e.Property == CellPropertyDefinitions.ValueProperty)
            {
                // The " *" suffix and the flag are set on the first edit only; the header check
                // stops repeats.
                if (!CurrentPane.Header.ToString().Contains("*"))
                {
                    CurrentPane.Header += " *";
                    CurrentFileIsSaved = true;
                }

                Content.CurrentArea = "Input";
                // Pane names move from the Manifest variants to their editable templates, and
                // renaming the pane makes each swap happen once.
                if (CurrentPane.Name == "ManifestExtNonmenDataPaneHeaderTemplate")
                {
                    // 通过XLSXImport等其它方式打开Nonmem格式的数据
                    CurrentPane.HeaderTemplate = (DataTemplate)_resourceDictionary["ExtNonmenDataPaneHeaderTemplate"];
                    // 修改Pane的Name标识
                    CurrentPane.Name = "ExtNonmenDataPaneHeaderTemplate";
                }
                if (CurrentPane.Name == "ManifestModelHeaderTemplate")
                {
                    // 构建型Model文件转化为Data页面
                    CurrentPane.HeaderTemplate = (DataTemplate)_resourceDictionary["CustomPaneHeaderTemplate"];
                    CurrentPane.Name = "CustomPaneHeaderTemplate";
                }
            }
        }
        /// <summary>
        /// 切换原文Formula状态
        /// </summary>
        private void ToggleFormulaBarHandler()
        {
            // Flips between the string states "Collapsed" and "Visible" and keeps the checked
            // state and icon in step with them.
            if (Content.ToggleFormulaBar.Equals("Collapsed"))
            {
                Content.CheckedFormulaBar = true;
                Content.ToggleFormulaBar = "Visible";
            }
            else
            {
                Content.CheckedFormulaBar = false;
                Content.ToggleFormulaBar = "Collapsed";
            }

            if (Content.CheckedFormulaBar == true)
            {
                // Parses the four hex digits after "&#x" into one glyph character, just as
                // SaveGlyph does.
                string iconString = "&#xe013";
                char iconGlyph = (char)int.Parse(iconString.Substring(3, 4), System.Globalization.NumberStyles.HexNumber);
                Content.ShowFormulaIcon = iconGlyph.ToString();
            }
            else
            {
                string iconString = "&#xe015";
                char iconGlyph = (char)int.Parse(iconString.Substring(3, 4), System.Globalization.NumberStyles.HexNumber);
                Content.ShowFormulaIcon = iconGlyph.ToString();
            }
        }
        #endregion

        #region public
        /// <summary>
        /// 主题切换
        /// </summary>
        /// <param name="spreadsheet"></param>
        public void WorksheetThemeChanged(RadSpreadsheet spreadsheet)
        {
            Worksheet worksheet = spreadsheet.ActiveWorksheet;
            Workbook workbook = spreadsheet.Workbook;
            // History is off while restyling so the theme changes cannot be undone, and it is
            // turned back on at the end.
            workbook.History.IsEnabled = false;
            // Changes to the default style are grouped between BeginUpdate and EndUpdate so they
            // apply together.
            CellStyle style = spreadsheet.Workbook.Styles[SpreadsheetDefaultValues.DefaultStyleName];
            style.BeginUpdate();

            // Dark theme fills cells with the palette's read-only background; any other theme uses
            // opaque white.
            if (EnvironmentManager.DravolioEnvironment.CurrrentTheme == Managers.Theme.Dark)
            {
                style.Fill = PatternFill.CreateSolidFill(new ThemableColor(VisualStudio2013Palette.Palette.ReadOnlyBackgroundColor));
            }
            else
            {
                style.Fill = PatternFill.CreateSolidFill(new ThemableColor((Color)ColorConverter.ConvertFromString("#FFFFFFFF")));
            }

            style.LeftBorder = new CellBorder(CellBorderStyle.Thin, new ThemableColor(VisualStudio2013Palette.Palette.ReadOnlyBorderColor));
            style.TopBorder = new CellBorder(CellBorderStyle.Thin, new ThemableColor(VisualStudio2013Palette.Palette.ReadOnlyBorderColor));
            style.RightBorder = new CellBorder(CellBorderStyle.Thin, new ThemableColor(VisualStudio2013Palette.Palette.ReadOnlyBorderColor));
            style.BottomBorder = new CellBorder(CellBorderStyle.Thin, new ThemableColor(VisualStudio2013Palette.Palette.ReadOnlyBorderColor));

            style.ForeColor = new ThemableColor(VisualStudio2013Palette.Palette.DefaultForegroundColor);
            // Only the dark theme sets a selection stroke; other themes leave the current stroke
            // as it is.
            if (EnvironmentManager.DravolioEnvironment.CurrrentTheme == Managers.Theme.Dark)
            {
                Brush selectionStroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF808393"));
                spreadsheet.SelectionStroke = selectionStroke;
            }

            style.EndUpdate();

            // Besides the default style, every worksheet gets explicit foreground, borders and
            // fill, so cells carrying their own formatting also follow the theme.
            foreach (Worksheet sheet in workbook.Worksheets)
            {
                //工作表单元格
                sheet.Cells[sheet.UsedCellRange].SetForeColor(new ThemableColor(VisualStudio2013Palette.Palette.DefaultForegroundColor));
                var border = new CellBorder(CellBorderStyle.Thin, new ThemableColor(VisualStudio2013Palette.Palette.ReadOnlyBorderColor));
                var borders = new CellBorders(border) { Top = border, Left = border, Bottom = border, Right = border, DiagonalDown = new CellBorder(CellBorderStyle.None, new ThemableColor(VisualStudio2013Palette.Palette.ReadOnlyBorderColor)), DiagonalUp = new CellBorder(CellBorderStyle.None, new ThemableColor(VisualStudio2013Palette.Palette.ReadOnlyBorderColor)) };

                var startIndex = new CellIndex(0, 0);
                // Borders and fill cover the whole default-size grid, not just the used range, so
                // empty cells match too.
                var endIndex = new CellIndex(SpreadsheetDefaultValues.RowCount - 1, SpreadsheetDefaultValues.ColumnCount - 1);
                sheet.Cells[startIndex, endIndex].SetBorders(borders);

                IFill fill;

                if (EnvironmentManager.DravolioEnvironment.CurrrentTheme == Managers.Theme.Dark)
                {
                    fill = PatternFill.CreateSolidFill(new ThemableColor(VisualStudio2013Palette.Palette.ReadOnlyBackgroundColor));
                }
                else
                {
                    fill = PatternFill.CreateSolidFill(new ThemableColor((Color)ColorConverter.ConvertFromString("#FFFFFFFF")));
                }
                sheet.Cells[startIndex, endIndex].SetFill(fill);
            }
            workbook.History.IsEnabled = true;
        }

        /// <summary>
        /// 添加快捷键
        /// </summary>
        /// <param name="spreadsheet"></param>
        public void WorksheetKeybindingChanged(RadSpreadsheet spreadsheet)
        {
            // Bindings are added when the editor changes, because each new editor has its own
            // KeyBindings.
            spreadsheet.ActiveSheetEditorChanged += new EventHandler(InputSpreadsheet_ActiveSheetEditorChanged);
        }
        private void InputSpreadsheet_ActiveSheetEditorChanged(object sender, EventArgs e)
        {
            RadSpreadsheet rs = sender as RadSpreadsheet;
            // The editor can be null during the switch, and then no bindings are added.
            if (rs.ActiveWorksheetEditor != null)
            {
                // 创建保存命令
                rs.ActiveWorksheetEditor.KeyBindings.RegisterCommand(new DelegateCommand((p) =>
                {
                    // Ctrl+S reads SaveFileCommand when pressed, so it follows the current
                    // SaveMode, and passes the spreadsheet as the parameter the save handlers
                    // expect.
                    SaveFileCommand.Execute(rs);
                }), Key.S, ModifierKeys.Control);

                rs.ActiveWorksheetEditor.KeyBindings.RegisterCommand(new DelegateCommand((p) =>
                {
                    Input.NewDataFileTabCommand.Execute(null);
                }), Key.N, ModifierKeys.Control);
            }
        }
        #endregion

        private void FilterHandler(object args)
        {
            // Like the save handlers, this takes the spreadsheet control as its command parameter.
            RadSpreadsheet spreadsheet = args as RadSpreadsheet;
            Selection selection = spreadsheet.ActiveWorksheetEditor.Selection;
            Worksheet worksheet = spreadsheet.ActiveWorksheet;
            CellIndex startIndex = new CellIndex(0, 0);
            CellIndex endIndex = new CellIndex(SpreadsheetDefaultValues.RowCount - 1, SpreadsheetDefaultValues.ColumnCount - 1);
            // The used range here counts only cells with values, so formatting alone does not
            // widen the filter.
            CellRange usedCellRange = worksheet.GetUsedCellRange(new IPropertyDefinition[]
                {
                    CellPropertyDefinitions.ValueProperty
                });
            // With several selected ranges only the last one counts: selection B2:C3 with values
            // in A1:E10 gives a filter over B2:E10.
            foreach (CellRange range in selection.SelectedRanges)
            {
                startIndex = range.FromIndex;
                endIndex = usedCellRange.ToIndex;
            }

            // Works as a toggle: with no filter one is created, otherwise the existing filter is
            // removed.
            if (worksheet.Filter.FilterRange == null)
            {
                CellRange filterRange = new CellRange(startIndex, endIndex);
                worksheet.Filter.FilterRange = filterRange;
            }
            else
            {
                worksheet.Filter.FilterRange = null;
            }
        }

        /// <summary>
        /// 加载文件
        /// </summary>
        /// <param name="spreadsheet">控件</param>
        /// <param name="path">文件路径</param>
        private void ImportFile(RadSpreadsheet spreadsheet, string path)
        {
            try
            {
                //xlsx csv txt
                string fileExtension = FileHelper.GetFileExtension(path);
                // Only CSV files get encoding detection; any other extension goes to the XLSX
                // importer below.
                if (fileExtension.ToLower().EndsWith(".csv"))
                {
                    Encoding fileEncoding = EncodingHelper.GetType(
                    new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read));
                    // A detected UTF-8 encoding is swapped for one without a byte order mark.
                    if (fileEncoding.BodyName == "utf-8")
                        fileEncoding = new UTF8Encoding(false);
                    _csvFormatProvider.Settings.Encoding = fileEncoding;
                }
                // Uses a second stream, separate from the one given to encoding detection.
                using (FileStream input = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    if (fileExtension.ToLower().EndsWith(".csv"))
                    {
                        spreadsheet.Workbook = _csvFormatProvider.Import(input);
                    }
                    else
                    {
                        spreadsheet.Workbook = _xlsxformatProvider.Import(input);
                    }
                }
            }
            catch (Exception ex)
            {
                // Import errors are shown to the user. The spreadsheet keeps its previous workbook, and
                // the caller still attaches events and the theme to it.
                var error = ex.Message;
                OpenAlertDialog(new DialogParameters()
                {
                    Header = Startup.Localization.Languages.Common.Resources.Warning,
                    Content = error,
                    OkButtonContent = Startup.Localization.Languages.Common.Resources.OK,
                    Owner = Application.Current.MainWindow
                });
            }


        }
    }
};
