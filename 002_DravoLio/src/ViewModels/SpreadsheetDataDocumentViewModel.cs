/*
 * Shows tabular data in a Telerik RadSpreadsheet and saves or exports it. OpenFile picks an import
 * route from the file name: a fit-result file is rebuilt into a templated xlsx, an xlsx is
 * imported with an optional active-sheet index, and anything else is read as CSV with a detected
 * encoding. Each route then attaches cell-change tracking, default-style theming and Ctrl+S/Ctrl+E
 * bindings through the UI dispatcher. The SaveMode setter swaps SaveFileCommand between
 * SaveHandler and SaveAsHandler, along with the glyph and tooltip bound to it. The fit and xlsx
 * routes leave the document in SaveAs mode, while the CSV route keeps the Save mode set in Init.
 * SaveHandler writes CSV back as BOM-less UTF-8 or checks NONMEM header cells against a .masdata
 * column list, and SaveAsHandler copies the archived file to a path the user chooses.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using HtmlAgilityPack;
using DravoLio.Managers;
using DravoLio.Models.Persistent;
using DravoLio.Services;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Helpers;
using DravoLio.Views;
using DravoLio.Views.Pojo;
using Microsoft.Win32;
using NGettext.Wpf;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Spreadsheet;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.TextBased.Csv;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.TextBased.Txt;
using Telerik.Windows.Documents.Spreadsheet.Model;
using Telerik.Windows.Documents.Spreadsheet.Model.Events;
using Telerik.Windows.Documents.Spreadsheet.PropertySystem;
using Telerik.Windows.Documents.Spreadsheet.Utilities;

namespace DravoLio.ViewModels
{
    /// <summary>
    /// Header, DisplayPath, DocumentState, AbsoluteFilePath, DocType and Content are inherited
    /// members; this class only assigns and reads them. Spreadsheet must be assigned before Open or
    /// OpenFile runs, because both dereference it immediately.
    /// </summary>
    public class SpreadsheetDataDocumentViewModel : DocumentViewModelBase, IDocument
    {
        #region Constants
        /// <summary>
        /// Dialog filter limited to *.csv, shared by OpenFileHandler, the no-path branch of
        /// SaveHandler, and SaveAsCsv.
        /// </summary>
        private const string FILTER = "CSV 逗号分隔（*.csv）|*.csv";
        /// <summary>
        /// Stored as-is in _saveGlyph for the bound save button; this class never interprets the
        /// code.
        /// </summary>
        private const string SAVE_GLYPH_CODE ="&#xe997;" ;
        private const string SAVEAS_GLYPH_CODE = "&#xf081;";
        #endregion

        #region Data Binding
        #region Spreadsheet
        /// <summary>
        /// Assigned from outside the class; every handler reaches the workbook, active worksheet
        /// and editor through it.
        /// </summary>
        public RadSpreadsheet Spreadsheet { get; set; }
        #endregion
        #region SaveGlyph
        private string _saveGlyph;
        /// <summary>
        /// Read-only for bindings; the value changes only through the SaveMode setter, which raises
        /// the notification that refreshes it.
        /// </summary>
        public string SaveGlyph { get { return _saveGlyph; } }
        #endregion
        #region SaveToolTip
        private string _saveToolTip;
        public string SaveToolTip { get { return _saveToolTip; } }
        #endregion
        #region SaveMode
        /// <summary>
        /// Init sets this field directly to Save, bypassing the setter. That makes the first
        /// assignment of SaveAs in OpenFile a real change, so the command swap actually happens.
        /// </summary>
        private SpreadsheetDataSaveMode _saveMode;
        public SpreadsheetDataSaveMode SaveMode
        {
            get { return _saveMode; }
            set
            {
                // The equality guard means assigning the current mode again creates no new command
                // and raises no notifications.
                if (_saveMode != value)
                {
                    _saveMode = value;
                    if (_saveMode == SpreadsheetDataSaveMode.Save)
                    {
                        // The command object is replaced, not reconfigured, so anything holding
                        // the old instance keeps calling the old handler. The Ctrl+S binding
                        // avoids this by reading SaveFileCommand at key-press time.
                        this.SaveFileCommand = new RelayCommand(SaveHandler);
                        this._saveGlyph = SpreadsheetDataDocumentViewModel.SAVE_GLYPH_CODE;
                        this._saveToolTip = Translation._("保存");
                    }
                    else if (_saveMode == SpreadsheetDataSaveMode.SaveAs)
                    {
                        this.SaveFileCommand = new RelayCommand(SaveAsHandler);
                        this._saveGlyph = SpreadsheetDataDocumentViewModel.SAVEAS_GLYPH_CODE;
                        this._saveToolTip = Translation._("另存为");
                    }
                    // The fields are written directly because the properties have no setters, so
                    // all three notifications are raised by hand after either branch.
                    OnPropertyChanged(nameof(SaveGlyph));
                    OnPropertyChanged(nameof(SaveToolTip));
                    OnPropertyChanged(nameof(SaveFileCommand));
                }
            }
        }
        /// <summary>
        /// The Description attributes carry the same labels used as tooltips; the setter itself
        /// branches only on the enum value.
        /// </summary>
        public enum SpreadsheetDataSaveMode
        {
            [Description("保存")]
            Save,
            [Description("另存为")]
            SaveAs
        }
        #endregion
        #region OpenFileCommand
        public RelayCommand OpenFileCommand { get; set; }
        #endregion
        #region SaveFileCommand
        public RelayCommand SaveFileCommand { get; set; }
        #endregion
        #region SaveAsFileCommand
        public RelayCommand SaveAsFileCommand { get; set; }
        #endregion
        #region FilterCommand
        public RelayCommand FilterCommand { get; set; }
        #endregion
        #region UndoCommand
        public RelayCommand UndoCommand { get; set; }
        #endregion
        #region RedoCommand
        public RelayCommand RedoCommand { get; set; }
        #endregion
        #region CopyCommand
        public RelayCommand CopyCommand { get; set; }
        #endregion
        #region PasteCommand
        public RelayCommand PasteCommand { get; set; }
        #endregion
        #region CutCommand
        public RelayCommand CutCommand { get; set; }
        #endregion
        #region ToggleFormulaBarCommand
        public RelayCommand ToggleFormulaBarCommand { get; set; }
        #endregion
        /// <summary>
        /// The text provider is created in Init but not used by any method here.
        /// </summary>
        private TxtFormatProvider _txtFormatProvider;
        /// <summary>
        /// A single CSV provider instance is reused for every import and export. Its
        /// Settings.Encoding keeps whatever value was last assigned by OpenFile or SaveHandler.
        /// </summary>
        private CsvFormatProvider _csvFormatProvider;
        private XlsxFormatProvider _xlsxFormatProvider;
        /// <summary>
        /// Shared by SaveAsHandler and SaveAsCsv. Only the first save-as dialog of either kind gets
        /// an explicit InitialDirectory; later dialogs open wherever the dialog helper defaults to.
        /// </summary>
        private bool _isFirstSaveAs = true;
        #endregion

        #region Constructor
        /// <summary>
        /// Init must run first, because it sets _saveMode to Save before InitCommands binds
        /// SaveFileCommand to SaveHandler. This keeps the mode and the command in step from the
        /// start.
        /// </summary>
        public SpreadsheetDataDocumentViewModel()
        {
            this.Init();
            this.InitCommands();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Open without file( IDocument member )
        /// </summary>
        public bool Open(string header, object[] args = null)
        {
            // A file-less document has an empty DisplayPath and starts as saved. AbsoluteFilePath
            // is not assigned, so a later Save falls into the dialog branch of SaveHandler.
            this.Header = header;
            this.DisplayPath = "";
            this.DocumentState = DocumentPaneState.Fixed_Saved;
            // Only the worksheet that is active now is watched; value edits on other sheets do not
            // mark the document unsaved.
            this.Spreadsheet.ActiveWorksheet.Cells.CellPropertyChanged += Cells_CellPropertyChanged;
            // Unlike OpenFile, theming and key-binding setup run synchronously here rather than
            // through the dispatcher.
            this.WorksheetThemeChanged();
            this.WorksheetKeybindingChanged();
            return true;
        }
        /// <summary>
        /// Open with file( IDocument member )
        /// </summary>
        public bool OpenFile(string filePath, object[] args)
        {
            // The extension decides the branch. Anything that is neither a NONMEM table (named
            // SDTAB..., PATAB..., or ending ".fit") nor ".xlsx" is treated as CSV, and only a ".csv"
            // ending actually imports data.
            string fileExtension = FileHelper.GetFileExtension(filePath);
            // The path is stored before any branch runs, so the save handlers see it whichever
            // import route is taken.
            this.AbsoluteFilePath = filePath;

            // Only an extensionless path gets Header and DisplayPath here; every other case sets
            // them inside the branches below.
            if (string.IsNullOrEmpty(fileExtension))
            {
                this.Header = FileHelper.GetFileName(filePath);
                this.DisplayPath = filePath;
            }

            if (FileHelper.CheckIsNonmemOutputFile(filePath) || fileExtension.ToLower() == InputConstants.NM_FIT_SUFFIX)
            {
                // The parsed rows are written into a copy of the fit.xlsx template. The returned
                // path, not filePath, is what gets imported.
                FitResultObject[] fitresultobjects = this.ParseFitResultFile(filePath);
                string path = this.WriteIgnoreRuleFileStyle(fitresultobjects, filePath);
                // Called on the generated workbook before it is opened for import.
                ExcelHelper.ExcelSetProtected(path);

                using (Stream stream = new FileStream(path, FileMode.Open))
                {
                    this.Spreadsheet.Workbook = this._xlsxFormatProvider.Import(stream);

                    Telerik.Windows.Documents.Spreadsheet.Model.Worksheet worksheet = this.Spreadsheet.ActiveWorksheet;

                    // Walks row 0 from column 0 and stops at the first empty header cell. A gap in
                    // the header therefore stops the walk, and columns to the right of it are not
                    // auto-fitted.
                    int ii = 0;
                    while (true)
                    {
                        if (worksheet.Cells[0, ii].GetValue().Value.ValueType == CellValueType.Empty)
                        {
                            break;
                        }
                        ColumnSelection cs = worksheet.Columns[ii];
                        // The template width is captured before AutoFitWidth so that the wider of
                        // the two can be kept. For example, template 80 and auto-fit 50 restores
                        // 80; template 80 and auto-fit 120 keeps 120.
                        double w = cs.GetWidth().Value.Value;
                        cs.AutoFitWidth();
                        if (cs.GetWidth().Value.Value < w)
                        {
                            // The restored width keeps the IsCustom flag of the width that
                            // auto-fit produced.
                            cs.SetWidth(new ColumnWidth(w, cs.GetWidth().Value.IsCustom));
                        }
                        ii++;
                    }

                    // In the dark theme only, thin borders in the palette's read-only border
                    // colour are drawn over the whole grid.
                    if (EnvironmentManager.DravolioEnvironment.CurrrentTheme == DravoLio.Managers.Theme.Dark)
                    {
                        Color themeColor = Telerik.Windows.Controls.VisualStudio2013Palette.Palette.ReadOnlyBorderColor;
                        CellBorder readonlyBorder = new CellBorder(CellBorderStyle.Thin, new Telerik.Windows.Documents.Spreadsheet.Model.ThemableColor(themeColor));
                        // The object initializer sets every edge explicitly. The four sides get
                        // the thin border and both diagonals get style None in the same colour.
                        CellBorders border = new CellBorders(readonlyBorder)
                        {
                            Top = readonlyBorder,
                            Left = readonlyBorder,
                            Bottom = readonlyBorder,
                            Right = readonlyBorder,
                            DiagonalDown = new CellBorder(CellBorderStyle.None, new Telerik.Windows.Documents.Spreadsheet.Model.ThemableColor(themeColor)),
                            DiagonalUp = new CellBorder(CellBorderStyle.None, new Telerik.Windows.Documents.Spreadsheet.Model.ThemableColor(themeColor))
                        };

                        // The range spans from cell (0,0) to (RowCount-1, ColumnCount-1) of the
                        // default sheet dimensions, so the borders cover the full grid rather than
                        // just the used cells.
                        CellIndex cellIndex_CellDataRangeFrom = new CellIndex(0, 0);
                        CellIndex cellIndex_CellDataRangeTo = new CellIndex(SpreadsheetDefaultValues.RowCount - 1, SpreadsheetDefaultValues.ColumnCount - 1);
                        CellRange cellRange_DataRange = new CellRange(cellIndex_CellDataRangeFrom, cellIndex_CellDataRangeTo);
                        CellSelection cs = worksheet.Cells[cellRange_DataRange];
                        cs.SetBorders(border);
                    }

                }
                // Fit-result documents switch to SaveAs, so the save button and Ctrl+S route to
                // SaveAsHandler.
                this.SaveMode = SpreadsheetDataSaveMode.SaveAs;
            }
            else if (fileExtension.ToLower().EndsWith(".xlsx"))
            {
                // args is read as [0] a boxed int sheet index and [1] a display name string. Both
                // indexes are accessed, so a non-null args needs at least two elements, and
                // args[0] must be an int or the cast at the bottom of this branch throws.
                if (args != null)
                {
                    string nameInTree = args[1] as string;
                    if (!string.IsNullOrEmpty(nameInTree))
                    {
                        this.Header = nameInTree;
                    }
                    else
                    {
                        this.Header = Path.GetFileName(filePath);
                    }
                    // Builds a breadcrumb: the project archive's file name, a translated section
                    // label, and the header, joined with " > ".
                    string projectFileName = Path.GetFileNameWithoutExtension(EnvironmentManager.ZipFilePath);
                    this.DisplayPath = projectFileName + " > " + Translation._("分析轨迹") + " > " + this.Header;
                }
                else
                {
                    // Without args, the file name without extension is used as a project item id.
                    // On a match, the item's Name becomes the header; otherwise the raw file name
                    // and full path are shown.
                    if (ProjectExplorer.FindProjectPojoById(Path.GetFileNameWithoutExtension(filePath)) != null)
                    {
                        DravoLio.Views.Pojo.ProjectExplorer.ProjectPojo files = ProjectExplorer.FindProjectPojoById(Path.GetFileNameWithoutExtension(filePath));
                        this.Header = files.Name;
                        string projectFileName = Path.GetFileNameWithoutExtension(EnvironmentManager.ZipFilePath);
                        this.DisplayPath = projectFileName + " > " + Translation._("分析轨迹") + " > " + this.Header;
                    }
                    else
                    {
                        this.Header = Path.GetFileName(filePath);
                        this.DisplayPath = filePath;
                    }
                }

                // Only files located under the shared temp directory are passed to
                // ExcelSetProtected before import.
                if (filePath.StartsWith(Common.AllTempDirectory))
                {
                    ExcelHelper.ExcelSetProtected(filePath);
                }

                // The file is opened read-only with FileShare.Read, so other readers of the same
                // file can stay open.
                using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    if (fileExtension.ToLower().EndsWith(".xlsx"))
                    {
                        this.Spreadsheet.Workbook = this._xlsxFormatProvider.Import(stream);
                    }
                }

                // An imported xlsx always ends in SaveAs mode, whether it came from the project
                // tree or from disk.
                this.SaveMode = SpreadsheetDataSaveMode.SaveAs;
                if (args != null)
                {
                    // A negative index keeps whichever sheet the imported workbook marks as
                    // active. Otherwise the sheet at that position becomes active, before the
                    // dispatcher block below picks up ActiveWorksheet.
                    int id = (int)args[0];
                    if (id >= 0)
                    {
                        this.Spreadsheet.Workbook.ActiveSheet = this.Spreadsheet.Workbook.Sheets[id];
                    }
                }
            }
            else
            {
                // Every remaining extension goes through the same header and breadcrumb logic as
                // the xlsx branch.
                if (args != null)
                {
                    string nameInTree = args[1] as string;
                    if (!string.IsNullOrEmpty(nameInTree))
                    {
                        this.Header = nameInTree;
                    }
                    else
                    {
                        this.Header = Path.GetFileName(filePath);
                    }
                    string projectFileName = Path.GetFileNameWithoutExtension(EnvironmentManager.ZipFilePath);
                    this.DisplayPath = projectFileName + " > " + Translation._("分析轨迹") + " > " + this.Header;
                }
                else
                {
                    if (ProjectExplorer.FindProjectPojoById(Path.GetFileNameWithoutExtension(filePath)) != null)
                    {
                        DravoLio.Views.Pojo.ProjectExplorer.ProjectPojo files = ProjectExplorer.FindProjectPojoById(Path.GetFileNameWithoutExtension(filePath));
                        this.Header = files.Name;
                        string projectFileName = Path.GetFileNameWithoutExtension(EnvironmentManager.ZipFilePath);
                        this.DisplayPath = projectFileName + " > " + Translation._("分析轨迹") + " > " + this.Header;
                    }
                    else
                    {
                        this.Header = Path.GetFileName(filePath);
                        this.DisplayPath = filePath;
                    }
                }
                // The encoding is sniffed from a separate stream that is opened only for this
                // detection.
                var encoding = EncodingHelper.GetType(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read));
                if (encoding.BodyName=="utf-8")
                {
                    encoding = new UTF8Encoding(false); //防止出现bom；保持原来格式
                }
                // A non-UTF-8 detected encoding stays on the shared provider, so a later SaveAsCsv
                // exports with it too.
                this._csvFormatProvider.Settings.Encoding = encoding;

                using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // For any other ending the previous Workbook stays in place, yet the handlers
                    // below are still attached to it.
                    if (fileExtension.ToLower().EndsWith(".csv"))
                    {
                        this.Spreadsheet.Workbook = this._csvFormatProvider.Import(stream);
                    }
                }
            }
            // Runs inline when already on the UI thread and is queued otherwise. In the queued
            // case, OpenFile returns true before the listener, styling and key bindings are in
            // place.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                // ActiveWorksheet is read when the block runs, so in the xlsx branch the sheet
                // chosen via args[0] is the one watched.
                this.Spreadsheet.ActiveWorksheet.Cells.CellPropertyChanged += Cells_CellPropertyChanged;
                WorksheetThemeChanged();
                WorksheetKeybindingChanged();
            });
            return true;
        }
        /// <summary>
        /// Close( IDocument member )
        /// </summary>
        public bool Close()
        {
            // WorkbookFormatProvidersManager is static, so removing providers by name here affects
            // every spreadsheet in the process, not only this document. Close returns true whether
            // or not anything was removed.
            IWorkbookFormatProvider formatProvider = WorkbookFormatProvidersManager.GetProviderByName("CsvFormatProvider");
            if (formatProvider != null)
            {
                WorkbookFormatProvidersManager.UnregisterFormatProvider(formatProvider);
            }

            IWorkbookFormatProvider formatProvider2 = WorkbookFormatProvidersManager.GetProviderByName("XlsxFormatProvider");
            if (formatProvider2 != null)
            {
                WorkbookFormatProvidersManager.UnregisterFormatProvider(formatProvider2);
            }
            return true;
        }
        /// <summary>
        /// Init
        /// </summary>
        private void Init()
        {
            // DocType is Xlsx for every document this class opens, including CSV and fit-result
            // files.
            this.DocType = DocumentType.Xlsx;

            // These fields are set directly so that construction raises no PropertyChanged and
            // creates no duplicate command.
            this._saveMode = SpreadsheetDataSaveMode.Save;
            this._saveGlyph = SAVE_GLYPH_CODE;
            this._saveToolTip = Translation._("保存");

            this._txtFormatProvider = new TxtFormatProvider();
            this._csvFormatProvider = new CsvFormatProvider();
            this._xlsxFormatProvider = new XlsxFormatProvider();
        }
        /// <summary>
        /// Init commands
        /// </summary>
        private void InitCommands()
        {
            // Each command is created once here. SaveFileCommand is the only one that is later
            // replaced, by the SaveMode setter.
            this.OpenFileCommand = new RelayCommand(this.OpenFileHandler);
            this.SaveFileCommand = new RelayCommand(this.SaveHandler);
            this.SaveAsFileCommand = new RelayCommand(this.SaveAsHandler);
            this.FilterCommand = new RelayCommand(this.FilterHandler);
            this.ToggleFormulaBarCommand = new RelayCommand(this.ToggleFormulaBarHandler);
            this.UndoCommand = new RelayCommand(this.UndoHandler);
            this.RedoCommand = new RelayCommand(this.RedoHandler);
            this.CopyCommand = new RelayCommand(this.CopyHandler);
            this.CutCommand = new RelayCommand(this.CutHandler);
            this.PasteCommand = new RelayCommand(this.PasteHandler);
        }
        /// <summary>
        /// Document property change
        /// </summary>
        private void Cells_CellPropertyChanged(object sender, CellPropertyChangedEventArgs e)
        {
            // Only changes to cell values mark the document unsaved; formatting changes do not.
            // The saved state is restored only at the end of SaveHandler's path branch.
            if (e.Property == CellPropertyDefinitions.ValueProperty)
            {
                this.DocumentState = DocumentPaneState.Fixed_UnSaved;
            }
        }
        /// <summary>
        /// 设置当前主题下的外观
        /// </summary>
        private void WorksheetThemeChanged()
        {
            // The default cell style is changed rather than individual cells, so every cell
            // without its own style picks up the theme.
            Worksheet worksheet = this.Spreadsheet.ActiveWorksheet;
            Workbook workbook = this.Spreadsheet.Workbook;
            // History is turned off so the styling does not become an undoable step; it is turned
            // back on before protection is applied.
            workbook.History.IsEnabled = false;
            CellStyle defaultCellStyle = this.Spreadsheet.Workbook.Styles[SpreadsheetDefaultValues.DefaultStyleName];
            // BeginUpdate/EndUpdate bracket the fill, border and foreground changes so they are
            // applied as one style update.
            defaultCellStyle.BeginUpdate();
            // The dark theme takes the palette's read-only background colour; any other theme uses
            // opaque white.
            var backGround = EnvironmentManager.DravolioEnvironment.CurrrentTheme == DravoLio.Managers.Theme.Dark ?
                PatternFill.CreateSolidFill(new Telerik.Windows.Documents.Spreadsheet.Model.ThemableColor(VisualStudio2013Palette.Palette.ReadOnlyBackgroundColor))
                : PatternFill.CreateSolidFill(new Telerik.Windows.Documents.Spreadsheet.Model.ThemableColor(((Color)ColorConverter.ConvertFromString("#FFFFFFFF"))));
            defaultCellStyle.Fill = backGround;
            Color themeColor = Telerik.Windows.Controls.VisualStudio2013Palette.Palette.ReadOnlyBorderColor;
            CellBorder readonlyBorder = new CellBorder(CellBorderStyle.Thin, new Telerik.Windows.Documents.Spreadsheet.Model.ThemableColor(themeColor));
            // The chained assignment gives all four sides the same thin border. Diagonals are not
            // touched here, unlike the fit-result branch.
            defaultCellStyle.LeftBorder
                = defaultCellStyle.TopBorder
                = defaultCellStyle.RightBorder
                = defaultCellStyle.BottomBorder
                = readonlyBorder;
            // The foreground comes from the palette in every theme, not just the dark one.
            var defaultStyleForeColor = Telerik.Windows.Controls.VisualStudio2013Palette.Palette.DefaultForegroundColor;
            defaultCellStyle.ForeColor = new Telerik.Windows.Documents.Spreadsheet.Model.ThemableColor(defaultStyleForeColor);

            // Only the dark theme overrides the selection stroke; other themes keep the control's
            // default.
            if (EnvironmentManager.DravolioEnvironment.CurrrentTheme == DravoLio.Managers.Theme.Dark)
            {
                SolidColorBrush selectionStroke = new SolidColorBrush(
                    (Color)ColorConverter.ConvertFromString("#FF808393"));
                this.Spreadsheet.SelectionStroke = selectionStroke;
            }
            defaultCellStyle.EndUpdate();
            workbook.History.IsEnabled = true;
            // Protection is applied last, after the style edits and after history is re-enabled.
            workbook.Protect("telerik");
        }
        /// <summary>
        /// Keybinding
        /// </summary>
        private void WorksheetKeybindingChanged()
        {
            // Bindings are registered only when the active sheet editor changes, not at the moment
            // this is called.
            this.Spreadsheet.ActiveSheetEditorChanged += this.InputSpreadsheet_ActiveSheetEditorChanged;
        }

        private void InputSpreadsheet_ActiveSheetEditorChanged(object sender, EventArgs e)
        {
            RadSpreadsheet rs = sender as RadSpreadsheet;

            // A missing editor is skipped. Each editor change registers Ctrl+S and Ctrl+E on the
            // new editor.
            if (rs.ActiveWorksheetEditor != null)
            {
                rs.ActiveWorksheetEditor.KeyBindings.RegisterCommand(
                        new DelegateCommand(p =>
                        {
                            // Ctrl+S resolves SaveFileCommand at key-press time, so it follows the
                            // current SaveMode. The rs argument is ignored because a parameterless
                            // RelayCommand does not pass it on.
                            this.SaveFileCommand.Execute(rs);
                        }), Key.S, ModifierKeys.Control);
                rs.ActiveWorksheetEditor.KeyBindings.RegisterCommand(
                        new DelegateCommand(p =>
                        {
                            // Ctrl+E always reaches SaveAsHandler, whatever the current SaveMode
                            // is.
                            this.SaveAsFileCommand.Execute(null);
                        }), Key.E, ModifierKeys.Control);
            }
        }
        #endregion

        #region Handler
        private void OpenFileHandler()
        {
            OpenFileDialog dialog = DialogHelper.GetInstance().OpenFileDialog(FILTER);
            bool? dialogResult = dialog.ShowDialog();
            // A null result and false are both treated as cancel.
            if (dialogResult.GetValueOrDefault() == true)
            {
                // The chosen CSV opens as a new Xlsx-type document in the named area; this
                // document is left unchanged.
                DocumentDispatcher.OpenDocument(DocumentType.Xlsx, "InputGroupArea", dialog.FileName);
            }
        }
        public void SaveHandler()
        {
            // In SaveAs mode this returns without doing anything, which also covers calls that do
            // not come through SaveFileCommand.
            if (this._saveMode == SpreadsheetDataSaveMode.SaveAs)
            {
                return;
            }
            // Both CSV writes in this method use UTF-8 without a BOM, which overrides any encoding
            // detected at open.
            UTF8Encoding encoding = new UTF8Encoding(false);
            // No path yet, for example after Open, which never assigns one. The user picks a CSV
            // target instead.
            if (this.AbsoluteFilePath == null)
            {
                SaveFileDialog dialog = DialogHelper.GetInstance().SaveFileDialog(FILTER);
                // The header minus any "*" and trailing spaces becomes the suggested name; for
                // example, "Data *" becomes "Data".
                dialog.FileName = Header.Replace("*", "").TrimEnd();
                bool? dialogResult = dialog.ShowDialog();
                if (dialogResult.GetValueOrDefault() == true)
                {
                    // FileMode.Create truncates an existing file before the export writes into it.
                    using (Stream stream = new FileStream(dialog.FileName, FileMode.Create))
                    {
                        this._csvFormatProvider.Settings.Encoding = encoding;
                        this._csvFormatProvider.Export(this.Spreadsheet.Workbook, stream);
                    }
                    // The path is stored only after a confirmed write, so the next Save overwrites
                    // that file without asking.
                    this.AbsoluteFilePath = dialog.FileName;
                }
            }
            else
            {
                // 处理使用数据导入功能之后的 nonmem 数据文件的保存
                if (File.Exists(AbsoluteFilePath) && FileHelper.CheckFileHasAlreadyOpened(AbsoluteFilePath))
                {
                    // The method returns before anything is written, and DocumentState is left
                    // unchanged.
                    PopupAlertUI(Translation._("该文件已在其他程序中打开，请关闭其他程序并重新在 DravoLio 中打开该文件。"), "信息");
                    return;
                }

                // A .csv path is overwritten in place from the current workbook.
                if (Path.GetExtension(AbsoluteFilePath).ToLower() == ".csv")
                {
                    this._csvFormatProvider.Settings.Encoding = encoding;
                    using (Stream stream = new FileStream(AbsoluteFilePath, FileMode.Create))
                    {
                        this._csvFormatProvider.Export(this.Spreadsheet.Workbook, stream);
                    }
                }
                else
                {
                    // For a NONMEM output file nothing is written; ReadDataFile only compares
                    // header cells against the .masdata description.
                    if (FileHelper.CheckIsNonmemOutputFile(AbsoluteFilePath))
                    {
                        ReadDataFile(AbsoluteFilePath);
                    }
                }
                // The document is marked saved after either branch, including the NONMEM path that
                // wrote no file.
                this.DocumentState = DocumentPaneState.Fixed_Saved;
            }
        }
        public void SaveAsHandler()
        {
            // Path.GetExtension returns null for a null path and "" for an extensionless one, and
            // both cases go to a plain CSV export.
            string fileType = Path.GetExtension(this.AbsoluteFilePath);
            if (string.IsNullOrEmpty(fileType))
            {
                this.SaveAsCsv();
                return;
            }
            // The workflow id is the file name up to its first dot; for example, "abc.def.xlsx"
            // gives "abc".
            string workflowId = new FileInfo(AbsoluteFilePath).Name.Split('.')[0];
            DravoLio.Views.Pojo.ProjectExplorer.WorkflowPojo oldWorkflowPojo = (DravoLio.Views.Pojo.ProjectExplorer.WorkflowPojo)ProjectExplorer.FindWorkflowPojoByResultsId(workflowId);

            // Without a matching workflow the export silently does nothing.
            if (oldWorkflowPojo == null)
            {
                return;
            }

            // Wrapping the export in a delegate lets the same code run directly or from the
            // confirmation dialog's Closed callback.
            Action exportHandle = () =>
            {
                // The filter follows the current file's extension; any extension other than .xlsx
                // or .csv gets "All Files".
                string fileFilter = "All Files (*.*)|*.*";
                if (fileType.ToLower() == ".xlsx")
                {
                    fileFilter = "Xlsx Files (*.xlsx)|*.xlsx";
                }
                else if (fileType.ToLower() == ".csv")
                {
                    fileFilter = "Csv Files (*.csv)|*.csv";
                }
                SaveFileDialog dialog = DialogHelper.GetInstance().SaveFileDialog(fileFilter);

                // 处理第一次导出
                // 如果 export 文件夹存在，则该目录被当做初始目录
                if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
                {
                    // On the first save-as in project mode, the dialog starts in an "export"
                    // folder next to the project archive if it exists, and in the default working
                    // directory otherwise.
                    if (this._isFirstSaveAs)
                    {
                        // 把导出目录看作是项目根目录下的 export 文件夹
                        string exportDirectory = System.IO.Path.GetDirectoryName(EnvironmentManager.ZipFilePath) + "\\export";
                        if (Directory.Exists(exportDirectory))
                        {
                            dialog.InitialDirectory = exportDirectory;
                        }
                        else
                        {
                            dialog.InitialDirectory = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory;
                        }
                        this._isFirstSaveAs = false;
                    }
                }
                else
                {
                    if (this._isFirstSaveAs)
                    {
                        dialog.InitialDirectory = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory;
                        this._isFirstSaveAs = false;
                    }
                }
                // The suggested name is the workflow's name, with any directory part stripped,
                // plus the original extension.
                dialog.FileName = Path.GetFileName(oldWorkflowPojo.Name) + fileType;
                bool? dialogResult = dialog.ShowDialog();
                if (dialogResult.GetValueOrDefault() == false)
                {
                    return;
                }

                // The exported file is the archive entry "data/<current file name>", not the
                // in-memory workbook, so edits made in the grid are not part of it.
                ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, "data/" + Path.GetFileName(this.AbsoluteFilePath), dialog.FileName);
                // Called on the exported copy after extraction.
                ExcelHelper.ExcelCancelProtected(dialog.FileName);
            };

            // Mismatched verification values ask for confirmation first, and the export runs only
            // when the dialog result is true.
            if (oldWorkflowPojo != null && oldWorkflowPojo.Verification != oldWorkflowPojo.Results.Verification)
            {
                DialogParameters ds = new DialogParameters
                {
                    Header = Translation._("信息"),
                    Content = Translation._("该数据结果与原始数据或参数设置不符，是否仍要导出？"),
                    Owner = Application.Current.MainWindow,
                    Closed = (sender, e) =>
                    {
                        if (e.DialogResult == true)
                        {
                            exportHandle.Invoke();
                        }
                    }
                };
                OpenConfirmDialog(ds);
            }
            else
            {
                exportHandle.Invoke();
            }
        }
        private void FilterHandler()
        {
            Telerik.Windows.Controls.Spreadsheet.Worksheets.Selection cells = this.Spreadsheet.ActiveWorksheetEditor.Selection;
            Worksheet ws = this.Spreadsheet.ActiveWorksheet;

            CellIndex cellIndex_CellDataRangeFrom = new CellIndex(0, 0);
            CellIndex cellIndex_CellDataRangeTo = new CellIndex(SpreadsheetDefaultValues.RowCount - 1, SpreadsheetDefaultValues.ColumnCount - 1);
            // The filter range always ends at the bottom-right corner of the cells that hold
            // values.
            CellRange cellRange_DataRange = ws.GetUsedCellRange(CellPropertyDefinitions.ValueProperty);


            // Each pass overwrites the start, so the last selected range's top-left wins. For
            // example, a selection starting at B3 with values in A1:F20 gives B3:F20. With no
            // selection, the start stays at (0,0).
            foreach (CellRange range in cells.SelectedRanges)
            {
                cellIndex_CellDataRangeFrom = range.FromIndex;
                cellIndex_CellDataRangeTo = cellRange_DataRange.ToIndex;
            }

            // The command is a toggle: any existing filter is removed, and otherwise a new one is
            // applied.
            if (ws.Filter.FilterRange != null)
            {
                ws.Filter.FilterRange = null;
            }
            else
            {
                CellRange cellRange_FilterRange = new CellRange(cellIndex_CellDataRangeFrom, cellIndex_CellDataRangeTo);
                ws.Filter.FilterRange = cellRange_FilterRange;
            }
        }
        private void ToggleFormulaBarHandler()
        {
            // Only the exact string "Collapsed" shows the bar; any other value, "Hidden" included,
            // collapses it.
            if (this.Content.ToggleFormulaBar.Equals("Collapsed"))
            {
                this.Content.CheckedFormulaBar = true;
                this.Content.ToggleFormulaBar = Visibility.Visible.ToString();
            }
            else
            {
                this.Content.CheckedFormulaBar = false;
                this.Content.ToggleFormulaBar = Visibility.Collapsed.ToString();
            }

            if (this.Content.CheckedFormulaBar)
            {
                var unicodeHex = "&#xe013";
                // Substring(3, 4) takes the four hex digits after "&#x", and they are parsed as
                // hexadecimal into a single character for the icon.
                this.Content.ShowFormulaIcon = ((char)int.Parse(unicodeHex.Substring(3, 4), NumberStyles.HexNumber)).ToString();
            }
            else
            {
                var unicodeHex = "&#xe015";
                this.Content.ShowFormulaIcon = ((char)int.Parse(unicodeHex.Substring(3, 4), NumberStyles.HexNumber)).ToString();
            }
        }
        /// <summary>
        /// Redo
        /// </summary>
        public void RedoHandler()
        {
            // Redo, Undo, Copy, Paste and Cut each forward to the RadSpreadsheet's built-in
            // command descriptor with a null parameter.
            this.Spreadsheet.CommandDescriptors.Redo.Command.Execute(null);
        }
        /// <summary>
        /// Undo
        /// </summary>
        public void UndoHandler()
        {
            this.Spreadsheet.CommandDescriptors.Undo.Command.Execute(null);
        }
        /// <summary>
        /// Copy
        /// </summary>
        public void CopyHandler()
        {
            this.Spreadsheet.CommandDescriptors.Copy.Command.Execute(null);
        }
        /// <summary>
        /// Paste
        /// </summary>
        public void PasteHandler()
        {
            this.Spreadsheet.CommandDescriptors.Paste.Command.Execute(null);
        }
        /// <summary>
        /// Cut
        /// </summary>
        public void CutHandler()
        {
            this.Spreadsheet.CommandDescriptors.Cut.Command.Execute(null);
        }

        private void ReadDataFile(string path)
        {
            List<string> columns = new List<string>();
            string directory = Path.GetDirectoryName(path);
            string nameWithoutExtension = Path.GetFileNameWithoutExtension(path);
            // The description file sits beside the data file with the same name; for example,
            // C:\p\run1.csv maps to C:\p\run1.masdata. XmlDocument.Load throws if that file does
            // not exist.
            var newDravolioDataPath = directory + "\\" + nameWithoutExtension + ".masdata";

            XmlDocument xml = new XmlDocument();
            xml.Load(newDravolioDataPath);
            // 解析得到列的个数和列的名字
            XmlNode dataframeNode = xml.SelectSingleNode("ext-dataframe-meta");
            // Without the root node or its columns child, the list stays empty. Any non-empty
            // header then counts as changed through the count check below.
            if (dataframeNode != null)
            {
                XmlNode columnsNode = ((XmlElement)dataframeNode).SelectSingleNode("columns");
                if (columnsNode != null)
                {
                    // 读取属性值
                    var childNodes = columnsNode.ChildNodes;
                    foreach (XmlNode childNode in childNodes)
                    {
                        // Every child of columns is cast to XmlElement. A missing name attribute
                        // adds an empty string.
                        columns.Add(((XmlElement)childNode).GetAttribute("name"));
                    }
                }
            }

            // 比较列的个数和列的名字
            CellRange cellRange = Spreadsheet.ActiveWorksheet.UsedCellRange.GetFirstRow();
            // Header cells are read only when the first used row has exactly as many cells as
            // there are described columns; a different count is a change in itself.
            bool columnsChanged = cellRange.ColumnCount != columns.Count;
            if (!columnsChanged)
            {
                // Column order is not checked, only membership, and empty header cells are
                // skipped. For example, columns [ID, TIME, DV] against header [DV, ID, TIME] count
                // as unchanged.
                int row = cellRange.FromIndex.RowIndex;
                int column = cellRange.FromIndex.ColumnIndex;
                for (int j = 0; j < columns.Count; j++)
                {
                    string input = Spreadsheet.ActiveWorksheet.Cells[row, column + j].GetValue().Value.RawValue.ToString();
                    if (!string.IsNullOrEmpty(input) && !columns.Contains(input))
                    {
                        columnsChanged = true;
                        break;
                    }
                }
            }
            if (!columnsChanged)
            {
                return;
            }
            // Invoke blocks until the UI work finishes, so the save that called this does not
            // continue while the dialogs are still being set up.
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                var args = new DialogParameters
                {
                    Header = Translation._("信息"),
                    Content = Translation._("NONMEM 数据已更改，请及时更新数据信息。"),
                    Owner = Application.Current.MainWindow,
                };
                // The alert appears in every mode; the update window opens only in project mode.
                OpenAlertDialog(args);
                if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
                {
                    DataImport_NmData importNmData = new DataImport_NmData();
                    DataImport_NmDataViewModel setWorkflow = (DataImport_NmDataViewModel)importNmData.DataContext;
                    string _csvFilePath = path;
                    // The same sibling .masdata path is rebuilt and given to the update view model
                    // along with the data file.
                    string dravolioDataFilePath = System.IO.Path.GetDirectoryName(_csvFilePath) + "\\" + System.IO.Path.GetFileNameWithoutExtension(_csvFilePath) + ".masdata";
                    setWorkflow.UpdateColumns(_csvFilePath, dravolioDataFilePath);

                    DialogWindow dialogWindow = new DialogWindow();
                    dialogWindow.WindowHeader = Translation._("更新数据");
                    dialogWindow.WindowContent = importNmData;
                    dialogWindow.CanResize = ResizeMode.NoResize;
                    OpenWindow(dialogWindow);

                }
            });
        }

        public FitResultObject[] ParseFitResultFile(string inputFilePath)
        {
            // This passes straight through to FileHelper; OpenFile's fit branch calls it before
            // writing the template.
            return FileHelper.ParseFitResultFile(inputFilePath);
        }

        public string WriteIgnoreRuleFileStyle(FitResultObject[] dataObject, string fileName)
        {
            // The template is read from the application's base directory. ExcelHelper decides the
            // output path, using the source file's short name.
            string templateFilePath = AppDomain.CurrentDomain.BaseDirectory + "\\Views\\Web\\Output\\fit.xlsx";
            return ExcelHelper.WriteFitResultFile(templateFilePath, dataObject, FileHelper.GetFileShortName(fileName));
        }

        private void NoEditing()
        {
            foreach (Worksheet ws in this.Spreadsheet.Workbook.Worksheets)
            {
                // Applies the same protection options to every worksheet in the workbook.
                ws.Protect("telerik", new Telerik.Windows.Documents.Spreadsheet.Model.Protection.WorksheetProtectionOptions(false, false, false, false, false, false, false, true, true));
            }
        }
        private void SaveAsCsv()
        {
            SaveFileDialog dialog = DialogHelper.GetInstance().SaveFileDialog(FILTER);
            // The initial-directory rule matches SaveAsHandler's and clears the same shared
            // first-save-as flag.
            if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
            {
                if (this._isFirstSaveAs)
                {
                    // 把导出目录看作是项目根目录下的 export 文件夹
                    string exportDirectory = System.IO.Path.GetDirectoryName(EnvironmentManager.ZipFilePath) + "\\export";
                    if (Directory.Exists(exportDirectory))
                    {
                        dialog.InitialDirectory = exportDirectory;
                    }
                    else
                    {
                        dialog.InitialDirectory = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory;
                    }
                    this._isFirstSaveAs = false;
                }
            }
            else
            {
                if (this._isFirstSaveAs)
                {
                    dialog.InitialDirectory = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory;
                    this._isFirstSaveAs = false;
                }
            }
            // The suggested name is the current file name without its extension.
            dialog.FileName = Path.GetFileNameWithoutExtension(this.AbsoluteFilePath);
            bool? dialogResult = dialog.ShowDialog();
            if (dialogResult.GetValueOrDefault() == true)
            {
                using (Stream stream = new FileStream(dialog.FileName, FileMode.Create))
                {
                    // The export uses the provider's current encoding: whichever value OpenFile or
                    // SaveHandler last set, or the provider's own default if neither has run.
                    this._csvFormatProvider.Export(this.Spreadsheet.Workbook, stream);
                }
            }
        }
        #endregion
    }
}
