/*
 * Backs a CSV import window: the user picks a file or reopens an existing dataset, sets parsing
 * options, previews the parsed table and then imports it into the project archive over XML-RPC.
 * Most option setters start ReceiveData on a background task. ReceiveData sends the file path and
 * options to the importer's ReadCsv, and GetTable turns the reply into GridViewTable and one
 * DravolioColumnDataInfo per column on the UI dispatcher. Unit-row detection and validation also
 * go through the importer and may overwrite column units. The shared _dataId decides what
 * ImportHandler does: empty means a new dataset under a fresh GUID, while a value set by Update
 * means that dataset is overwritten.
 */
using CookComputing.XmlRpc;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using DravoLio.Managers;
using DravoLio.Services;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Handlers;
using DravoLio.Utilities.Helpers;
using DravoLio.Views.Pojo;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using DravoLio.Views.Pojo.ProjectExplorer;
using NGettext.Wpf;
using Telerik.Windows.Controls;
using static NGettext.Wpf.Translation;

namespace DravoLio.ViewModels
{
    /// <summary>
    /// Keeps every parse option in a field that ReceiveData reads directly. Most setters write the
    /// field, raise a change notice and then start a new read, so the preview follows the latest
    /// options.
    /// </summary>
    public class DataImport_DravolioDataViewModel : ViewModelBase
    {
        #region Fields
        /// <summary>
        /// 数据导入rpc客户端
        /// </summary>
        private XmlRpcHandler.IDataImporterXmlRpcProxy _dataImporterProxy;
        /// <summary>
        /// Utils rpc客户端
        /// </summary>
        private XmlRpcHandler.IUtilsXmlRpcProxy _utilsProxy;
        private readonly IDataImportService _dataImportService;
        /// <summary>
        /// Separator选项。
        /// </summary>
        private ObservableCollection<string> _separatorPanes;
        /// <summary>
        ///  是否可以选择打开的文件
        /// </summary>
        private bool _canChooseFile = true;
        /// <summary>
        /// 用于应用内部判断使用的Key值,
        /// </summary>
        private string _columnKey = "";
        /// <summary>
        /// Empty until Update sets it; ImportHandler uses it to choose between importing under a
        /// new GUID and overwriting this id.
        /// </summary>
        private string _dataId;

        /// <summary>
        /// Replaced as a whole on each read. The only in-place edit is the header rename done by
        /// UpdateUnitHandler.
        /// </summary>
        private DataTable _gridViewTable;
        /// <summary>
        /// 打开的文件的路径
        /// </summary>
        private string _filePath = "";

        /// <summary>
        /// 首行当属性名。
        /// </summary>
        private bool _isFirstLineAsColumName = true;

        /// <summary>
        /// 缺失值。
        /// </summary>
        private string _missingValue = "";
        /// <summary>
        /// 从第几行开始
        /// </summary>
        private double _startRow = 1;
        /// <summary>
        /// 一共显示的行数。
        /// </summary>
        private double _totalRows = 99999d;
        /// <summary>
        /// Index of the unit row, kept above _startRow by the StartRow and UnitRow setters. It goes
        /// to ReadCsv only while _includeUnitRow is set; otherwise -1 is sent in its place.
        /// </summary>
        private double _unitRow = 2;
        private ObservableCollection<DravolioColumnDataInfo> _columnDataInfoCollection;
        /// <summary>
        /// Holds the real separator character or the sentinel "Custom". ReceiveData and
        /// ValidateUnitRow replace the sentinel with _customSeparator before calling the importer.
        /// </summary>
        private string _separator = ",";
        private string _customSeparator = "";
        private bool _includeUnitRow = false;
        /// <summary>
        /// Result of the last unit-row detection or server check. IncludeUnitRow and UnitRow only
        /// start a new read while this is true.
        /// </summary>
        private bool _isUnitRowLegal = false;

        Visibility _customVisibility = Visibility.Collapsed;
        #endregion

        #region Constructors

        /// <summary>
        /// Load is used when a new file is set and makes ReceiveData detect the unit row first;
        /// Update keeps the current IncludeUnitRow choice.
        /// </summary>
        public enum ReadMode
        {
            Load = 0,
            Update = 1
        }

        /// <summary>
        /// Both proxies get their endpoints before any command can run, because every read and
        /// import goes through them. The utils endpoint is built from the loopback address and
        /// Common.EbtPort.
        /// </summary>
        public DataImport_DravolioDataViewModel()
        {
            _dataImporterProxy = XmlRpcHandler.GetDataImporterProxy();
            _dataImporterProxy.Url = Common.DataImportUrl;

            _utilsProxy = XmlRpcHandler.GetUtilsProxy();
            _utilsProxy.Url = "http://127.0.0.1:" + Common.EbtPort + "/utils";

            ChooseFileCommand = new RelayCommand(ChooseFileHandler);
            CheckedCommand = new RelayCommand(CheckedHandler);
            ChangeSeparatorCommand = new RelayCommand<object>(ChangeSeparatorHandler);
            ChangeColumCommand = new RelayCommand<object>(ChangeColumnHandler);
            CancelCommand = new RelayCommand<object>(CancelHandler);
            ImportCommand = new RelayCommand<object>(ImportHandler);

            // The first four entries are display labels. ChangeSeparatorHandler maps "[Space]" and
            // "[Tab]" to a space and a tab, and "Custom" shows the CustomSeparator text box.
            _separatorPanes = new ObservableCollection<string>();
            _columnDataInfoCollection = new ObservableCollection<DravolioColumnDataInfo>();
            _separatorPanes.Add(",");
            _separatorPanes.Add(";");
            _separatorPanes.Add("[Space]");
            _separatorPanes.Add("[Tab]");
            _separatorPanes.Add("Custom");
        }

        /// <summary>
        /// Switches the window to editing an existing dataset. It loads the stored config, extracts
        /// the dataset's CSV from the archive to a temp file, and previews it with the stored
        /// column types and units applied.
        /// </summary>
        public void Update(string dataId)
        {
            // File choice is locked because the dataset is bound to dataId. The unit row is reset
            // to off through the fields, not the setters, so no read or server check starts here.
            CanChooseFile = false;
            _dataId = dataId; 
            _includeUnitRow = false;
            _unitRow = 1;
            OnPropertyChanged("IncludeUnitRow");
            OnPropertyChanged("UnitRow");

            try
            {
                var rpcStruct = _utilsProxy.LoadDataConfig(EnvironmentManager.ZipFilePath, dataId);

                if(!XmlRpcHandler.ValidateXmlRpcResult(rpcStruct))
                {
                    return;
                }
                _missingValue = ((XmlRpcStruct)rpcStruct["properties"])["na_value"].ToString();
                OnPropertyChanged("MissingValue");
                string sep = ((XmlRpcStruct)rpcStruct["properties"])["sep"].ToString();
                
                // A stored separator is kept as is only when it equals a pane entry. For example,
                // a stored "\t" does not match the label "[Tab]", so it goes to Custom with
                // CustomSeparator "\t", which ReceiveData still sends unchanged.
                if(_separatorPanes.Contains(sep))
                {
                    _separator = sep;
                    OnPropertyChanged("Separator");
                }
                else
                {
                    _separator = "Custom";
                    OnPropertyChanged("Separator");
                    _customSeparator = sep;
                    OnPropertyChanged("CustomSeparator");
                }
                string tempCsvPath = Common.AllTempDirectory + dataId + ".csv";

                ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, "data/" + dataId + ".csv", tempCsvPath);
                // _filePath is assigned directly because the FilePath setter would clear the
                // columns and start a Load read that detects the unit row again, instead of the
                // Update read below.
                _filePath = tempCsvPath;
                OnPropertyChanged("FilePath");
                // The read runs off the UI thread. GetTable invokes the callback on the UI
                // dispatcher after rebuilding the column list, so the stored settings overwrite
                // the freshly read ones.
                System.Threading.Tasks.Task.Run(() =>
                {
                    ReceiveData(ReadMode.Update, () =>
                    {
                        foreach(DictionaryEntry pair in (Hashtable)rpcStruct["columns"])
                        {
                            var value = pair.Value as Hashtable;
                            var name = value["name"].ToString();
                            var dType = value["dtype"].ToString();
                            var unit = value["unit"].ToString();
                            // Stored dtypes float64 and int64 both appear as "numeric"; any other
                            // dtype string is kept as it is.
                            if(dType == "float64" || dType=="int64")
                            {
                                dType="numeric";
                            }
                            foreach(var item in _columnDataInfoCollection)
                            {
                                if(item.Name == name)
                                {
                                    item.DataType = dType;
                                    // An empty unit or the string "None" leaves in place the unit
                                    // that came from the fresh read.
                                    if(!string.IsNullOrEmpty(unit) && unit!="None")
                                    {
                                        item.Unit = unit;
                                    }
                                }
                            }
                        }
                    });
                });
            }
            catch(Exception ex)
            {
                ThrowExceptionDialog(ex.Message);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Raises a notice only when the reference changes. That is why UpdateUnitHandler sets null
        /// and then the same table again.
        /// </summary>
        public DataTable GridViewTable
        {
            get { return _gridViewTable; }
            set
            {
                if (_gridViewTable != value)
                {
                    _gridViewTable = value;
                    OnPropertyChanged("GridViewTable");
                }
            }
        }
           
        public RelayCommand ChooseFileCommand
        {
            get;
            set;
        }

        public RelayCommand CheckedCommand
        {
            get;
            set;
        }


        public RelayCommand<object> CancelCommand
        {
            get;
            set;
        }

        public RelayCommand<object> ImportCommand
        {
            get;
            set;
        }

        public RelayCommand<object> ChangeSeparatorCommand
        {
            get;
            set;
        }
        public RelayCommand<object> ChangeColumCommand
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the 打开的文件的地址
        /// </summary>
        public string FilePath
        {
            get
            {
                return _filePath;
            }
            set
            {
                if (_filePath != value)
                {
                    _filePath = value;
                    OnPropertyChanged("FilePath");
                    // Changing the path empties the column list at once, then reads the new file
                    // in Load mode, which also detects whether it has a unit row.
                    _columnDataInfoCollection.Clear();
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        ReceiveData(ReadMode.Load);
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether 是否首行作为属性名
        /// </summary>
        public bool IsFirstLineAsColumName
        {
            get { return _isFirstLineAsColumName; }
            set
            {
                if (_isFirstLineAsColumName != value)
                {
                    _isFirstLineAsColumName = value;
                    OnPropertyChanged("IsFirstLineAsColumName");
                    // The header mode changes the column names, so the whole preview is read
                    // again. ReceiveData sends "infer" when this is true and "none" otherwise.
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        ReceiveData();
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether 是否可以选择打开的文件
        /// </summary>
        public bool CanChooseFile
        {
            get { return _canChooseFile; }
            set
            {
                if (_canChooseFile != value)
                {
                    _canChooseFile = value;
                    OnPropertyChanged("CanChooseFile");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether 是否包含单位行
        /// </summary>
        public bool IncludeUnitRow
        {
            get { return _includeUnitRow; }
            set
            {
                if (_includeUnitRow != value)
                {
                    // _includeUnitRow is set first, so the ValidateUnitRow call in GetUnitRow sees
                    // the unit row switched on.
                    _includeUnitRow = value;
                    // Turning the unit row on asks the importer to find or check it, which sets
                    // _unitRow and IsUnitRowLegal. The value GetUnitRow returns is not used here.
                    if(value)
                    {
                        GetUnitRow();
                    }
                    OnPropertyChanged("IncludeUnitRow");
                    if(!_includeUnitRow)
                    {
                        IsUnitRowLegal = false;
                    }

                    // Reads again when the unit row is off, or when it is on and legal. Switching
                    // it on for a file whose row fails validation keeps the old preview until
                    // UnitRow is set to a valid row.
                    if ((_includeUnitRow&&_isUnitRowLegal) || !_includeUnitRow)
                    {
                        System.Threading.Tasks.Task.Run(() =>
                        {
                            ReceiveData();
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets 缺失值
        /// </summary>
        public string MissingValue
        {
            get { return _missingValue; }
            set
            {
                if (_missingValue != value)
                {
                    // Null from the binding is stored as "", so ReadCsv gets a string rather than
                    // null.
                    if (value == null)
                    {
                        _missingValue = "";
                    }
                    else
                    {
                        _missingValue = value;
                    }
                    OnPropertyChanged("MissingValue");
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        ReceiveData();
                    });
                }

            }
        }

        /// <summary>
        /// Gets or sets 从第几行开始（包含）
        /// </summary>
        public double StartRow
        {
            get { return _startRow; }
            set
            {
                // Rows start at 1; any lower input is raised to 1 before the change check.
                if (value < 1)
                {
                    value = 1;
                }
                if (_startRow != value)
                {
                    _startRow = value;
                    OnPropertyChanged("StartRow");
                    // Keeps the unit row after the start row without a server check. For example,
                    // StartRow 3 with UnitRow 2 moves UnitRow to 4, and the read below uses that
                    // value.
                    if (UnitRow <= _startRow)
                    {
                        _unitRow = _startRow + 1;
                        OnPropertyChanged("UnitRow");
                    }
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        ReceiveData();
                    });
                }
            }
        }
        /// <summary>
        /// Gets UnitRow 单位行
        /// </summary>
        public double UnitRow
        {
            get { return _unitRow; }
            set
            {
                // Applies the same rule from this side: a value at or below StartRow becomes
                // StartRow + 1, so StartRow 1 with input 1 gives 2.
                if (value <= StartRow)
                {
                    value = StartRow + 1;
                }
                if (_unitRow != value)
                {
                    _unitRow = value;
                    OnPropertyChanged("UnitRow");
                    // The importer checks the row first, and the preview is read again only for a
                    // legal row, so an illegal entry leaves the last table shown. ValidateUnitRow
                    // returns false whenever IncludeUnitRow is off.
                    IsUnitRowLegal = ValidateUnitRow((int)_unitRow);
                    if(IsUnitRowLegal)
                    {
                        System.Threading.Tasks.Task.Run(() =>
                        {
                            ReceiveData();
                        });
                    }
                }
            }
        }

        /// <summary>
        /// 输入的单位行是否合法
        /// </summary>
        public bool IsUnitRowLegal
        {
            get { return _isUnitRowLegal; }
            set
            {
                if (_isUnitRowLegal != value)
                {
                    _isUnitRowLegal = value;
                    OnPropertyChanged("IsUnitRowLegal");
                }

            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether 一共显示的行数
        /// </summary>
        public double TotalRows
        {
            get { return _totalRows; }
            set
            {
                // Negative counts become 0. The value is cast to int for ReadCsv, and ReadCsv gets
                // the default of 99999 until the user changes it.
                if (value < 0)
                {
                    value = 0;
                }
                if (_totalRows != value)
                {
                    _totalRows = value;
                    OnPropertyChanged("TotalRows");
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        ReceiveData();
                    });
                }
            }
        }

        /// <summary>
        /// 分隔符
        /// </summary>
        public string Separator
        {
            get { return _separator; }
            set
            {
                // Only stores the value and raises a notice, starting no read.
                // ChangeSeparatorHandler sets _separator itself and starts the read.
                if (_separator != value)
                {
                    _separator = value;
                    OnPropertyChanged("Separator");
                }
            }
        }


        /// <summary>
        /// 自定义分隔符
        /// </summary>
        public string CustomSeparator
        {
            get { return _customSeparator; }
            set
            {
                if (_customSeparator != value)
                {
                    _customSeparator = value;
                    OnPropertyChanged("CustomSeparator");
                    // Reads again even when the selected separator is not "Custom"; in that case
                    // ReceiveData ignores this text.
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        ReceiveData();
                    });
                }
            }
        }

        /// <summary>
        /// 分隔符选项
        /// </summary>
        public ObservableCollection<string> SeparatorPanes
        {
            get { return _separatorPanes; }
            set { if (_separatorPanes != value) { _separatorPanes = value; OnPropertyChanged("SeparatorPanes"); } }
        }

        /// <summary>
        /// 自定义分隔符可视性。
        /// </summary>
        public Visibility CustomVisibility
        {
            get { return _customVisibility; }
            set
            {
                if (_customVisibility != value)
                {
                    _customVisibility = value;
                    OnPropertyChanged("CustomVisibility");
                }
            }
        }

        public ObservableCollection<DravolioColumnDataInfo> ColumnDataInfoCollection
        {
            // Every read of this getter raises notices for ColumnVisibility and IsPreviewSelected.
            // Views bound to them therefore re-evaluate whenever the column list is read,
            // including from GetTable's UI-thread loop.
            get
            {
                OnPropertyChanged("ColumnVisibility");
                OnPropertyChanged("IsPreviewSelected");
                return _columnDataInfoCollection;
            }
            set
            {
                if (_columnDataInfoCollection != value)
                {
                    _columnDataInfoCollection = value;
                    OnPropertyChanged("ColumnDataInfoCollection");
                }
            }
        }

        /// <summary>
        /// Collapsed while there is no file or no parsed column, for example after CleanData. It
        /// has no setter and changes only through notices raised elsewhere.
        /// </summary>
        public Visibility ColumnVisibility
        {
            get
            {
                Visibility visibility = Visibility.Visible;
                if (string.IsNullOrEmpty(_filePath) || _columnDataInfoCollection == null || _columnDataInfoCollection.Count == 0)
                {
                    visibility = Visibility.Collapsed;
                }
                return visibility;
            }
        }
        private bool _isPreviewSelected = true;
        public bool IsPreviewSelected
        {
            get
            {
                // With no file or no columns, the stored flag is forced back to true, so the
                // preview is selected again once the data goes away, whatever the user chose
                // before.
                if (string.IsNullOrEmpty(_filePath) || _columnDataInfoCollection == null || _columnDataInfoCollection.Count == 0)
                {
                    _isPreviewSelected = true;
                }
                return _isPreviewSelected;
            }
            set
            {
                if (_isPreviewSelected != value)
                {
                    _isPreviewSelected = value;
                    OnPropertyChanged("IsPreviewSelected");
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Any status other than 0 counts as failure, and the alert is shown through the UI
        /// dispatcher. ImportHandler uses this check, while Update uses
        /// XmlRpcHandler.ValidateXmlRpcResult.
        /// </summary>
        private bool ValidateXmlRpcResult(XmlRpcStruct xmlRpcStruct)
        {
            if ((int)xmlRpcStruct["status"] != 0)
            {
                DispatcherHelper.UIDispatcher.Invoke((Action)(() =>
                {
                    this.PopupAlertUI(_("运行失败，请尝试重启软件并重新运行。"), "信息");
                }));

                return false;
            }
            return true;
        }

        /// <summary>
        /// 打开本地csv文件
        /// </summary>
        private void ChooseFileHandler()
        {
            
            // Assigning through FilePath, not the field, is what clears the columns and starts the
            // Load read. A cancelled dialog changes nothing.
            OpenFileDialog openFileDlg = DialogHelper.GetInstance().OpenFileDialog("Csv Files (*.csv)|*.csv");
            if (openFileDlg.ShowDialog() == true)
            {
                this.FilePath = openFileDlg.FileName;
            }
        }

        /// <summary>
        /// 改变列
        /// </summary>
        /// <param name="sender"></param>
        private void ChangeColumnHandler(object sender)
        {
        }

        /// <summary>
        /// 改变分隔符
        /// </summary>
        /// <param name="sender"></param>
        private void ChangeSeparatorHandler(object sender)
        {
            // Expects the RadComboBox itself as the command parameter; a combo with no selection
            // returns before any read.
            var combox = sender as RadComboBox;
            if (combox.SelectedItem == null)
            {
                return;
            }
            // Maps each label to the character sent to ReadCsv, so "[Tab]" becomes "\t", while
            // "Custom" stores the sentinel and shows the custom box. _separator is set directly,
            // so no Separator notice is raised.
            switch (combox.SelectedItem.ToString())
            {
                case ",":
                    _separator = ",";
                    CustomVisibility = Visibility.Collapsed;
                    break;
                case ";":
                    _separator = ";";
                    CustomVisibility = Visibility.Collapsed;
                    break;
                case "[Space]":
                    _separator = " ";
                    CustomVisibility = Visibility.Collapsed;
                    break;
                case "[Tab]":
                    _separator = "\t";
                    CustomVisibility = Visibility.Collapsed;
                    break;
                case "Custom":
                    CustomVisibility = Visibility.Visible;
                    _separator = "Custom";
                    break;
            }
            // Reads again in Update mode after every selection, including an unchanged one or a
            // label the switch does not match.
            System.Threading.Tasks.Task.Run(() =>
            {
                ReceiveData();
            });
        }

        /// <summary>
        /// Each DravolioColumnDataInfo gets this handler in GetTable. It sends the new unit for one
        /// column to the importer and, on success, renames that column's header in the preview.
        /// Returns false for a null unit, a status of 1 or an RPC fault, and true otherwise.
        /// </summary>
        private bool UpdateUnitHandler(string name, string dataType, string unit)
        {
            if(unit==null)
            {
                return false;
            }
            try
            {
                // The importer gets the unit in lower case, while the header below shows it as
                // given: unit "K" is sent as "k" and shown as "Temp (K)".
                var updateResult = _dataImporterProxy.UpdateUnit(name, unit.ToLower());
                if((int)updateResult["status"]==1)
                {
                    ThrowExceptionDialog(((string[])updateResult["message"])[0]);
                    return false;
                }
                else
                {
                    // The grid columns and the column list are both built from the same columns
                    // array in GetTable, so index i refers to the same column in each.
                    for (int i = 0; i < _columnDataInfoCollection.Count; i++)
                    {
                        if (_columnDataInfoCollection[i].Name == name)
                        {
                            _gridViewTable.Columns[i].ColumnName = name + " (" + unit + ")";
                            var tempTable = _gridViewTable;
                            // Setting null and then the same table is needed because the setter
                            // ignores an unchanged reference. The two assignments raise two
                            // notices so bound views pick up the renamed header.
                            GridViewTable = null;
                            GridViewTable = tempTable;
                            break;
                        }
                    }
                }
                
            }
            catch (XmlRpcFaultException xmlex)
            {
                // Fault code 1 shows the unsupported-unit alert; any other fault code returns
                // false without a message.
                if(xmlex!=null)
                {
                    if (xmlex.FaultCode == 1)
                    {
                        this.PopupAlertUI(_("当前单位不支持"), "信息");
                    }
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Follows the same pattern for a column's data type and returns true only when the
        /// importer accepts it. On status 1 the message is a table keyed by culture name with '-'
        /// turned into '_', so "zh-CN" looks up "zh_CN". Fault 501 shows the unsupported-type
        /// alert.
        /// </summary>
        private bool UpdateDataTypeHandler(string name, string dataType, string unit)
        {
            try
            {
                var rpcSturct = _dataImporterProxy.UpdateDtype(name, dataType);
                if ((int)rpcSturct["status"] == 1)
                {
                    ThrowExceptionDialog(((Hashtable)rpcSturct["message"])[Thread.CurrentThread.CurrentUICulture.Name.Replace("-", "_")] as string);
                    return false;
                }
            }
            catch (XmlRpcFaultException xmlex)
            {
                if (xmlex != null)
                {
                    if (xmlex.FaultCode == 501)
                    {
                        this.PopupAlertUI(_("当前数据类型不支持"), "信息");
                    }
                }
                return false;
            }
            return true;
        }

        private void CheckedHandler()
        {
            
        }

        /// <summary>
        /// Expects the RadWindow as the command parameter and closes it through the UI dispatcher;
        /// nothing is sent to the importer.
        /// </summary>
        private void CancelHandler(object sender)
        {
            var window = sender as RadWindow;
            DispatcherHelper.UIDispatcher.Invoke((Action)(() =>
            {
                window.Close();
            }));
        }

        /// <summary>
        /// True only if every column's UnitCheckResult is true; an empty column list passes.
        /// </summary>
        private bool ValidateUnitCheckResult()
        {
            foreach (var item in _columnDataInfoCollection)
            {
                if(!item.UnitCheckResult)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 导入处理：包括根据info文件更新。
        /// </summary>
        /// <param name="sender"></param>
        private void ImportHandler(object sender)
        {
            // Does nothing without an importer URL or a file. If any column has an unsupported
            // unit, it shows an alert and stops before contacting the importer.
            try
            {
                if (string.IsNullOrEmpty(_dataImporterProxy.Url) || string.IsNullOrEmpty(_filePath))
                {
                    return;
                }
                if(!ValidateUnitCheckResult())
                {
                    DispatcherHelper.UIDispatcher.Invoke((Action)(() =>
                    {
                        this.PopupAlertUI(_("当前单位不支持"), "信息");
                    }));
                    return;
                }
                XmlRpcStruct rpcStruct = null;
                string masprojPath = EnvironmentManager.ZipFilePath;
                string tempPath = Common.DataImportTempDirectory;

                // Creates the temp directory if it is absent, since Import2Masproj receives its
                // path.
                if (!System.IO.Directory.Exists(tempPath))
                {
                    System.IO.Directory.CreateDirectory(tempPath);
                }
                //新增数据,
                if (string.IsNullOrEmpty(_dataId))
                {
                    // For a new dataset, a fresh GUID becomes its id. The display name starts as
                    // the CSV's short file name and is passed through
                    // LinqToXmlHelper.CheckDataName against the existing project items before the
                    // node is added.
                    string dataId = System.Guid.NewGuid().ToString();
                    rpcStruct = _dataImporterProxy.Import2Masproj(masprojPath, tempPath, dataId);
                    // A failed import shows an alert and keeps the window open.
                    if (!ValidateXmlRpcResult(rpcStruct))
                    {
                        return;
                    }
                    string name = FileHelper.GetFileShortName(this.FilePath);
                    // The project tree is updated only when the archive file exists on disk.
                    if (File.Exists(masprojPath))
                    {
                        name = LinqToXmlHelper.CheckDataName(ProjectExplorer.ProjectItems, name);
                        UpdateDatasetItem(FilePath, name, dataId);
                    }
                }
                //覆盖数据，
                else
                {
                    // For an existing dataset, the import runs again under the same id, and
                    // ProjectExplorer then updates reference verification for that id.
                    rpcStruct = _dataImporterProxy.Import2Masproj(masprojPath, tempPath, _dataId);
                    if (!ValidateXmlRpcResult(rpcStruct))
                    {
                        return;
                    }
                    this.ProjectExplorer.UpdateReferencePojoVerifcationById(_dataId);
                }

            }
            catch (Exception ex)
            {
                // Any exception shows its message, and the early return keeps the window open.
                ThrowExceptionDialog(ex.Message);
                return;
            }
            // The window is closed only after a successful import; a failed status and the catch
            // return early and keep it open.
            var window = sender as RadWindow;
            DispatcherHelper.UIDispatcher.Invoke((Action)(() =>
            {
                window.Close();
            }));
        }

        /// <summary>
        /// 从数据中读取DataTable
        /// </summary>
        /// <param name="rpcStruct"></param>
        /// <returns></returns>
        private DataTable GetTable(XmlRpcStruct rpcStruct, Action action=null)
        {
            // Turns a ReadCsv reply into a DataTable. "columns" lists the names in order, "meta"
            // holds units and dtypes per column, and "data" maps each name to an array of values.
            // A null reply gives null.
            if (rpcStruct == null)
            {
                return null;
            }

            DataTable table = new DataTable();

            var columns = (rpcStruct["columns"] as Array);
            foreach (var column in columns)
            {
                // A unit of "None" is written back into the reply as "", so the UI-thread loop
                // below also builds that column's info with an empty unit.
                var unit = (((rpcStruct)["meta"] as Hashtable)["units"] as Hashtable)[column.ToString()] as string;

                if (unit == "None")
                {
                    unit = "";
                    (((rpcStruct)["meta"] as Hashtable)["units"] as Hashtable)[column.ToString()] = unit;
                }
                DataColumn dataColumn;
                // The header text carries the unit, so column "Temp" with unit "K" becomes "Temp
                // (K)"; without a unit the bare name is used.
                if (unit!="")
                {
                    dataColumn = new DataColumn(column.ToString() + " (" + unit + ")");
                }
                else
                {
                    dataColumn = new DataColumn(column.ToString());

                }
                table.Columns.Add(dataColumn);

            }

            // The row count is the length of the first column's value array. Row i takes value i
            // from every column's array.
            var rowCount =((rpcStruct["data"] as Hashtable)[columns.GetValue(0).ToString()] as Array).Length;
            for (int i = 0; i < rowCount; i++)
            {
                DataRow dataRow = table.NewRow();
                int columnIndex = 0;
                foreach (var column in columns)
                {
                    dataRow[columnIndex] = ((rpcStruct["data"] as Hashtable)[column.ToString()] as Array).GetValue(i);
                    columnIndex++;
                }
                table.Rows.Add(dataRow);
            }


            // Invoke waits for the UI thread, so GridViewTable and the column list are replaced
            // before this method returns. The action, such as Update's stored types and units,
            // runs last, on top of the new column infos.
            DispatcherHelper.UIDispatcher.Invoke((Action)(() =>
            {
                GridViewTable = table;
                ColumnDataInfoCollection.Clear();
                foreach (var column in rpcStruct["columns"] as string[])
                {
                    var unit = (((rpcStruct)["meta"] as Hashtable)["units"] as Hashtable)[column] as string;
                    var dataType = ((((rpcStruct)["meta"] as Hashtable)["dtypes"] as Hashtable)[column] as string);
                    // Each column info gets this view model and the two update handlers, through
                    // which unit and data-type edits reach the importer.
                    DravolioColumnDataInfo columnDataInfo = new DravolioColumnDataInfo(column, unit, this, new UpdateUnitDelegate(UpdateUnitHandler), new UpdateDataTypeDelegate(UpdateDataTypeHandler));
                    columnDataInfo.DataType = dataType;
                    ColumnDataInfoCollection.Add(columnDataInfo);
                }
                if(action!=null)
                {
                    action();
                }
            }));

            return table;
        }

        /// <summary>
        /// On the UI thread, resets the preview to an empty table and no columns. It then raises
        /// notices for the two derived properties that depend on the column count.
        /// </summary>
        private void CleanData()
        {
            DispatcherHelper.UIDispatcher.Invoke((Action)(() =>
            {
                GridViewTable = new DataTable();
                if (_columnDataInfoCollection != null)
                {
                    _columnDataInfoCollection.Clear();
                }
                //而且还会没有预览列。
                OnPropertyChanged("ColumnVisibility");
                OnPropertyChanged("IsPreviewSelected");
            }));
        }

        /// <summary>
        /// 从代理宿主接受数据，改变界面结果。
        /// </summary>
        private void ReceiveData(ReadMode readMode = ReadMode.Update, Action action = null)
        {
            

            // Without an importer URL or a file, the preview is cleared instead of read.
            if (string.IsNullOrEmpty(_dataImporterProxy.Url) || string.IsNullOrEmpty(_filePath))
            {
                CleanData();
                return;
            }
            try
            {
                string header = "none";
                if (IsFirstLineAsColumName)
                {
                    header = "infer";
                }
                else
                {
                    header = "none";
                }
                string sep = _separator;
                if (sep == "Custom")
                {
                    sep = CustomSeparator;
                }
                XmlRpcStruct rpcStruct = null;

                var includeUnitRow = false;
                // Load asks the importer to detect a unit row and stores the answer in the field
                // directly. Going through the IncludeUnitRow setter would call GetUnitRow again
                // and could start another read.
                switch(readMode)
                {
                    case ReadMode.Load:
                        _includeUnitRow=GetUnitRow();
                        OnPropertyChanged("IncludeUnitRow");
                        includeUnitRow = IncludeUnitRow;
                        break;
                    case ReadMode.Update:
                    default:
                        includeUnitRow = IncludeUnitRow;
                        break;
                }
                // The unit row index is sent only when the unit row is on, with -1 in its place
                // otherwise. StartRow, TotalRows and UnitRow are truncated to int here.
                if (includeUnitRow)
                {
                    rpcStruct = _dataImporterProxy.ReadCsv(_filePath, _missingValue, (int)_startRow, (int)_totalRows, (int)_unitRow, sep, header);

                }
                else
                {
                    rpcStruct = _dataImporterProxy.ReadCsv(_filePath, _missingValue, (int)_startRow, (int)_totalRows, -1, sep, header);
                }
                
                // GetTable has already set GridViewTable on the UI thread, so this assignment
                // finds the same reference and raises no second notice. A null reply sets the
                // table to null.
                GridViewTable = GetTable(rpcStruct, action);
                OnPropertyChanged("ColumnVisibility");
                OnPropertyChanged("IsPreviewSelected");
            }
            catch (XmlRpcFaultException ex)
            {
                // Only RPC faults are caught here; the message is shown and the preview is
                // cleared.
                ThrowExceptionDialog(ex.Message);
                CleanData();
            }
        }

        /// <summary>
        /// Asks the importer whether the file has a unit row, sets _unitRow and IsUnitRowLegal from
        /// the answer, and returns it. With no file, it places the unit row after the start row and
        /// returns true without a call.
        /// </summary>
        private bool GetUnitRow()
        {
            if (string.IsNullOrEmpty(_filePath))
            {
                _unitRow = _startRow + 1;
                OnPropertyChanged("UnitRow");
                return true;
            }
            try
            {
                string header = "none";
                if (IsFirstLineAsColumName)
                {
                    header = "infer";
                }
                else
                {
                    header = "none";
                }

                // Detection sends only the file and the header mode, not the separator or the
                // start row.
                var rpcStruct = _dataImporterProxy.GetUnitRow(_filePath, header);

                // A reply missing any of the three keys, or one with a nonzero status, returns
                // false with no message.
                if (rpcStruct != null && rpcStruct.ContainsKey("status") && rpcStruct.ContainsKey("has_unit_row") && rpcStruct.ContainsKey("row_index"))
                {
                    if ((int)rpcStruct["status"] == 0)
                    {
                        var hasUnitRow = (bool)rpcStruct["has_unit_row"];
                        var rowIndex = (int)rpcStruct["row_index"];
                        if (hasUnitRow)
                        {
                            // The detected index replaces _unitRow, and units reported for known
                            // columns are copied over. On the Load path FilePath has just cleared
                            // the column list, so this copy finds nothing and the units come from
                            // the ReadCsv reply instead.
                            _unitRow = (double)rowIndex;
                            OnPropertyChanged("UnitRow");
                            IsUnitRowLegal = true;
                            if(rpcStruct.ContainsKey("unit_mapping"))
                            {
                                var unitMapping = (Hashtable)rpcStruct["unit_mapping"];
                                foreach(var item in _columnDataInfoCollection)
                                {
                                    if(unitMapping.ContainsKey(item.Name))
                                    {
                                        item.Unit = (string)unitMapping[item.Name];
                                    }
                                }
                            }
                        }
                        else
                        {
                            // When no unit row is found, _unitRow goes back to StartRow + 1 (2 for
                            // StartRow 1). Its legality is then checked by ValidateUnitRow, which
                            // yields false while IncludeUnitRow is off.
                            _unitRow = _startRow + 1;
                            OnPropertyChanged("UnitRow");
                            IsUnitRowLegal=ValidateUnitRow((int)_unitRow);
                        }
                        
                        return hasUnitRow;
                    }

                }
                
                return false;
            }
            catch (Exception ex)
            {
                ThrowExceptionDialog(ex.Message);
                return false;
            }

        }

        /// <summary>
        /// Asks the importer whether the given row can be the unit row under the current separator
        /// and header mode, and copies any units it reports onto matching columns. Returns false
        /// without a call when there is no file or the unit row is off. Also returns false, after a
        /// message, on a nonzero status, a reply without status, or an exception.
        /// </summary>
        private bool ValidateUnitRow(int unitRowIndex)
        {
            if (string.IsNullOrEmpty(_filePath) || !IncludeUnitRow)
            {
                return false;
            }
            try
            {
                string header = "none";
                if (IsFirstLineAsColumName)
                {
                    header = "infer";
                }
                else
                {
                    header = "none";
                }

                // As in ReceiveData, "Custom" stands for the CustomSeparator text.
                var rpcStruct = _dataImporterProxy.ValidateUnitRow(_filePath, unitRowIndex, _separator == "Custom" ? CustomSeparator : _separator, header);

                if(rpcStruct!=null && rpcStruct.ContainsKey("status"))
                {
                    if((int)rpcStruct["status"]==0)
                    {
                        // Units are copied whenever the status is 0, even when valid is false.
                        var valid = (bool)rpcStruct["valid"];

                        if (rpcStruct.ContainsKey("unit_mapping"))
                        {
                            var unitMapping = (Hashtable)rpcStruct["unit_mapping"];
                            foreach(var item in _columnDataInfoCollection)
                            {
                                if(unitMapping.ContainsKey(item.Name))
                                {
                                    item.Unit = unitMapping[item.Name] as string;
                                }
                            }
                        }
                        return valid;
                    }
                    // Error messages are keyed by culture name with '-' replaced by '_', as in
                    // UpdateDataTypeHandler.
                    ThrowExceptionDialog((((Hashtable)rpcStruct["message"])[Thread.CurrentThread.CurrentUICulture.Name.Replace("-", "_")] as string));
                    return false;
                }
                ThrowExceptionDialog("Fail to validate XmlRpcResult");
                return false;
            }
            catch (Exception ex)
            {
                ThrowExceptionDialog(ex.Message);
                return false;
            }


        }

        /// <summary>
        /// Adds a dataset node with the new id and name under each DataPojo, in every project, that
        /// has no dataset of that name yet. Both timestamps are set to the current time.
        /// </summary>
        private void UpdateDatasetItem(string dataFilePath, string name, string uuid)
        {
            string csvFilename = Path.GetFileName(dataFilePath);
            foreach (var project in ProjectExplorer.ProjectItems)
            {
                foreach (var item in project.Child)
                {
                    if (item is DataPojo)
                    {
                        var dataPojo = item as DataPojo;
                        // Matches by name among Dataset-type children only, so other node types
                        // with the same name do not block the add.
                        var datasetPojos = from m in dataPojo.Child where m.NodeType == ProjectPojo.ProjectNodeType.Dataset where m.Name == name select m;
                        if (datasetPojos.FirstOrDefault() == null)//添加新节点
                        {
                            ProjectExplorerViewModel.AddProjectNode(new DatasetPojo()
                            {
                                ID = uuid,
                                Name = name,
                                CreateTime = LinqToXmlHelper.GetCurrentTime(),
                                ModifyTime = LinqToXmlHelper.GetCurrentTime(),
                            },
                            dataPojo);
                        }
                        else
                        {
                            var datasetPojo = datasetPojos.FirstOrDefault();
                        }
                    }
                }
            }
        }
        #endregion

    }
}
