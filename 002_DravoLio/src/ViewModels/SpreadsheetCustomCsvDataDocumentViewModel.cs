/*
 * Backs a document pane that edits one CSV dataset stored inside the project zip archive. OpenFile
 * points the attached grid view at a CSV file and loads it, and the edit commands pass straight to
 * that grid. Saving writes the grid back to the file and asks a local XML-RPC utils service to
 * refresh the dataset's type information. It then stores the file in the zip under data/<uuid>.csv
 * and marks the pane saved. Export copies that stored zip entry to a path the user picks.
 * CustomCsvGridView must be assigned before OpenFile or any command runs, because every grid call
 * goes through it.
 */
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using DravoLio.Managers;
using DravoLio.Utilities.Helpers;
using System;
using System.IO;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.TextBased.Csv;
using Telerik.Windows.Documents.Spreadsheet.Utilities;
using DravoLio.Utilities.Handlers;
using CookComputing.XmlRpc;
using DravoLio.Utilities.Commons;
using System.Windows.Input;
using Telerik.Windows.Controls.Spreadsheet;
using DravoLio.Views.Pojo.ProjectExplorer;

namespace DravoLio.ViewModels
{
    public class SpreadsheetCustomCsvDataDocumentViewModel : DocumentViewModelBase, DravoLio.Services.IDocument
    {
        /// <summary>
        /// Filter for the export save dialog, which limits choices to *.csv files.
        /// </summary>
        private const String FILTER = "CSV 逗号分隔（*.csv）|*.csv";

        private string _customDataCsvFile;
        private CsvFormatProvider _csvFormatProvider;
        private RadSpreadsheet _csvSpreadsheet;
        private string _currentFileUuid;
        /// <summary>
        /// Stays true until the first export, so the dialog's starting folder is chosen only once
        /// per document instance.
        /// </summary>
        private bool _isFirstSaveAs = true;
        /// <summary>
        /// Created by the field initializer; Init then sets its Url to the local service before any
        /// save can call it.
        /// </summary>
        private Utilities.Handlers.XmlRpcHandler.IUtilsXmlRpcProxy _utilsProxy = XmlRpcHandler.GetUtilsProxy();

        public string CurrentFileUuid
        {
            get { return this._currentFileUuid; }
            set
            {
                // Raises change notification only when the uuid actually differs.
                if (_currentFileUuid != value)
                {
                    _currentFileUuid = value;
                    this.OnPropertyChanged("CurrentFileUuid");
                }
            }
        }

        public DravoLio.Views.CsvGridView CustomCsvGridView { get; set; }

        public string CustomDataCsvFile
        {
            get
            {
                return _customDataCsvFile;
            }
            // Unlike CurrentFileUuid, this notifies on every assignment, even when the same path
            // is assigned again.
            set
            {
                _customDataCsvFile = value;
                this.OnPropertyChanged("CustomDataCsvFile");
            }
        }

        public RadSpreadsheet CsvSpreadsheet
        {
            get
            {
                return this._csvSpreadsheet;
            }

            set
            {
                this._csvSpreadsheet = value;
                this.OnPropertyChanged("CsvSpreadsheet");
            }
        }


        public RelayCommand ExportCommand { get; set; }

        public RelayCommand SaveCommand { get; set; }

        public RelayCommand UndoCommand { get; set; }

        public RelayCommand RedoCommand { get; set; }

        public RelayCommand CopyCommand { get; set; }

        public RelayCommand PasteCommand { get; set; }

        public RelayCommand CutCommand { get; set; }

        public RelayCommand FilterCommand { get; set; }

        public SpreadsheetCustomCsvDataDocumentViewModel()
        {
            this.DocType = DocumentViewModelBase.DocumentType.CustomCsvSpreadsheet;

            this.Init();
            this.InitCommands();
        }


        /// <summary>
        /// Opens the pane without loading data: it sets the header, clears the path display and
        /// starts in the fixed, saved state, so SaveHandler does nothing.
        /// </summary>
        public bool Open(string header, object[] args = null)
        {
            this.Header = header;
            this.DisplayPath = "";
            this.DocumentState = DocumentViewModelBase.DocumentPaneState.Fixed_Saved;

            return true;
        }

        public bool OpenFile(string filePath, object[] args)
        {
            AbsoluteFilePath = filePath;
            // When given, args[0] must be the dataset uuid and args[1] its display name; both are
            // read by position, so a shorter array fails here.
            if (args != null)
            {
                CurrentFileUuid = args[0] as string;
                Header = args[1] as string;
                // Builds a breadcrumb from the zip name, a translated label and the header; for
                // example, zip C:\work\demo.zip with header sales gives "demo > <label> > sales".
                DisplayPath = Path.GetFileNameWithoutExtension(EnvironmentManager.ZipFilePath) + " > " + NGettext.Wpf.Translation._("数据") + " > " + Header;
            }

            // The same path is also held in AbsoluteFilePath; SaveHandler validates through one
            // and packs the other.
            CustomDataCsvFile = filePath;

            CustomCsvGridView.CsvFilePath = filePath;
            CustomCsvGridView.LoadCsvfile();

            WorksheetKeybindingChanged();

            return true;
        }

        public bool Close()
        {
            // WorkbookFormatProvidersManager is static, so this removes the CSV provider
            // registration for the whole application, not only for this pane.
            IWorkbookFormatProvider customCsvDataProvider = WorkbookFormatProvidersManager.GetProviderByName("CsvFormatProvider");
            if (customCsvDataProvider != null)
                WorkbookFormatProvidersManager.UnregisterFormatProvider(customCsvDataProvider);

            return true;
        }

        public void RedoHandler()
        {
            this.CustomCsvGridView.Redo();
        }

        public void UndoHandler()
        {
            this.CustomCsvGridView.Undo();
        }

        public void CopyHandler()
        {
            this.CustomCsvGridView.Copy();
        }

        public void CutHandler()
        {
            this.CustomCsvGridView.Cut();
        }

        public void PasteHandler()
        {
            this.CustomCsvGridView.Paste();
        }

        public void FilterHandler()
        {
            this.CustomCsvGridView.Filter();
        }

        public void SaveHandler()
        {
            // Only the two unsaved states trigger a save, so saving a pane that is already saved
            // does nothing.
            if (DocumentState == DocumentViewModelBase.DocumentPaneState.Fixed_UnSaved || DocumentState == DocumentViewModelBase.DocumentPaneState.Unfixed_Unsaved)
            {
                Views.Pojo.ProjectExplorer.DatasetPojo pojo = ProjectExplorer.FindDatasetPojoById(CurrentFileUuid);
                // The grid is written to disk first because the service call below reads the CSV
                // from that path.
                this.CustomCsvGridView.SaveCsvFile();

                string message = string.Empty;
                // Validation runs only when the project explorer knows this dataset; otherwise the
                // file goes straight into the zip.
                if (pojo != null && !UpdateXmlByCsv(AbsoluteFilePath, ref message))
                {
                    if (!string.IsNullOrEmpty(message))
                    {
                        ThrowExceptionDialog(message);
                    }
                    // Returning here leaves the zip untouched and the state unsaved, so the user
                    // can correct the data and save again. When the message is empty, for example
                    // because the file is missing, the save fails without a dialog.
                    return;
                }

                ProjectHelper.GetInstance().SaveFile(EnvironmentManager.ZipFilePath, CustomDataCsvFile, "data/" + CurrentFileUuid + ".csv");
                DocumentState = DocumentViewModelBase.DocumentPaneState.Fixed_Saved;
                // Runs after the zip is updated, so dependent items are rechecked against the new
                // data.
                ProjectExplorer.UpdateReferencePojoVerifcationById(CurrentFileUuid);
            }
        }

        /// <summary>
        /// Returns true only when the file exists and the service reports success; failMessage is
        /// set only on a service failure or an exception.
        /// </summary>
        private bool UpdateXmlByCsv(string csvFilePath, ref string failMessage)
        {
            if (string.IsNullOrEmpty(csvFilePath) || !File.Exists(csvFilePath))
            {
                return false;
            }

            try
            {
                XmlRpcStruct statusNode = this._utilsProxy.UpdateDataInfoJsonDtypes(EnvironmentManager.ZipFilePath, csvFilePath);

                if (!XmlRpcHandler.ValidateXmlRpcResult(statusNode))
                {
                    // The failure message is a struct of translations keyed by culture name with
                    // underscores; for example, UI culture zh-CN looks up zh_CN.
                    XmlRpcStruct messageInternationNode = (XmlRpcStruct)statusNode["message"];
                    string culture = System.Threading.Thread.CurrentThread.CurrentUICulture.Name.Replace("-", "_");
                    failMessage = (String)messageInternationNode[culture];
                    return false;
                }
            }
            catch (Exception exception)
            {
                // Call, transport and cast errors all land here, and their text becomes the dialog
                // message that SaveHandler shows.
                failMessage = exception.Message;
                return false;
            }

            return true;
        }

        public void SaveAsHandler()
        {
        }

        private void ExportHandler()
        {
            SaveFileDialog saveFileDialog = DialogHelper.GetInstance().SaveFileDialog(FILTER);

            // On the first export only, a project prefers an existing export folder next to the
            // zip file. Otherwise, and in other modes, the default working directory is used.
            if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
            {
                if (this._isFirstSaveAs)
                {
                    string exportDir = Path.GetDirectoryName(EnvironmentManager.ZipFilePath) + "\\export";
                    if (Directory.Exists(exportDir))
                    {
                        saveFileDialog.InitialDirectory = exportDir;
                    }
                    else
                    {
                        saveFileDialog.InitialDirectory = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory;
                    }

                    this._isFirstSaveAs = false;
                }
            }
            else
            {
                if (this._isFirstSaveAs)
                {
                    saveFileDialog.InitialDirectory = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory;
                    this._isFirstSaveAs = false;
                }
            }

            saveFileDialog.FileName = this.Header;

            bool? result = saveFileDialog.ShowDialog();
            // A cancelled dialog returns false, and nothing is exported.
            if (result == false)
            {
                return;
            }
            // Exports the copy stored in the zip, so grid edits are not included until SaveHandler
            // has run.
            ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, "data/" + CurrentFileUuid + ".csv", saveFileDialog.FileName);
        }

        private void Init()
        {
            this._csvFormatProvider = new CsvFormatProvider();

            this._utilsProxy.Url = "http://127.0.0.1:" + Common.EbtPort + "/utils";
        }

        private void InitCommands()
        {
            // The false argument is MVVM Light's keepTargetAlive, so each command keeps only a
            // weak reference to this view model's handler.
            this.ExportCommand = new RelayCommand(
                new Action(this.ExportHandler), false);
            this.SaveCommand = new RelayCommand(
                new Action(this.SaveHandler), false);
            this.UndoCommand = new RelayCommand(
                new Action(this.UndoHandler), false);
            this.RedoCommand = new RelayCommand(
                new Action(this.RedoHandler), false);
            this.CopyCommand = new RelayCommand(
                new Action(this.CopyHandler), false);
            this.CutCommand = new RelayCommand(
                new Action(this.CutHandler), false);
            this.PasteCommand = new RelayCommand(
                new Action(this.PasteHandler), false);
            this.FilterCommand = new RelayCommand(
                new Action(this.FilterHandler), false);
        }

        public void WorksheetKeybindingChanged()
        {
        }

        #region sheetEditor

        /// <summary>
        /// Runs when the spreadsheet's active editor changes and binds Ctrl+S to save and Ctrl+E to
        /// export on the new editor. The spreadsheet is passed as the parameter, but these commands
        /// take none.
        /// </summary>
        private void InputSpreadsheet_ActiveSheetEditorChanged(object sender, EventArgs e)
        {
            RadSpreadsheet rs = sender as RadSpreadsheet;

            if (rs.ActiveWorksheetEditor != null)
            {
                ((RadSheetEditorBase)rs.ActiveWorksheetEditor).KeyBindings.RegisterCommand((System.Windows.Input.ICommand)new DelegateCommand(delegate (object p)
                {
                    this.SaveCommand.Execute(rs);
                }), System.Windows.Input.Key.S, System.Windows.Input.ModifierKeys.Control, null);

                ((RadSheetEditorBase)rs.ActiveWorksheetEditor).KeyBindings.RegisterCommand((System.Windows.Input.ICommand)new DelegateCommand(delegate (object p)
                {
                    this.ExportCommand.Execute(rs);
                }), System.Windows.Input.Key.E, System.Windows.Input.ModifierKeys.Control, null);
            }
        }
        #endregion
    }
}
