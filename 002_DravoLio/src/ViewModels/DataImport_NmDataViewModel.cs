/*
 * Imports a CSV data file into the project. It parses the file into a DataTable preview and an
 * NmColumnDataInfo entry per column, and saves the chosen settings as an XML .masdata file.
 * Choosing a file or changing the header row re-parses the file through ReceiveData, GetTable and
 * Csv2dt, which rebuilds the column collection. Unit and data-type edits call back into GetTable
 * with refreshColumns false, so the collection is kept and only header captions change.
 * UpdateColumns instead reopens an existing data/.masdata pair, restores its settings and blocks
 * choosing another file. Import either rewrites that .masdata, or copies a new file next to the
 * project zip as UTF-8 with its .masdata and adds a project node.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Collections.ObjectModel;
using Microsoft.Win32;
using Telerik.Windows.Controls;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using Kveer.XmlRPC;
using DravoLio.Managers;
using DravoLio.Startup.Localization.Languages.DataImport;
using DravoLio.Utilities.Helpers;
using DravoLio.Views.Pojo.ProjectExplorer;
using DravoLio.Utilities.Commons;
using NGettext.Wpf;
using NLog;
using static NGettext.Wpf.Translation;
using Resources = DravoLio.Startup.Localization.Languages.DataImport.Resources;

namespace DravoLio.ViewModels
{
	public class DataImport_NmDataViewModel : ViewModelBase
	{
		private static Logger _logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Empty means no file is loaded: GetTable then returns null and ColumnVisibility stays
		/// Collapsed.
		/// </summary>
		private string _filePath = "";
		private string _ignoreFlag = "";
		/// <summary>
		/// 1-based line number of the header row; it is cast with (int) before parsing, and the
		/// property setter raises values below 1 to 1.
		/// </summary>
		private double _rowOfColumnsName = 1;

		/// <summary>
		/// Set only by UpdateColumns; ImportHandler then rewrites _masdataFile in place instead of
		/// creating a new data item.
		/// </summary>
		private bool _isUpdate = false;
		private string _dataFile = null;
		private string _masdataFile = null;

		/// <summary>
		/// Replaced on every full refresh in GetTable; each entry receives this collection and the
		/// two update handlers below.
		/// </summary>
		private ObservableCollection<NmColumnDataInfo> _columnDataInfoCollection;
		/// <summary>
		/// Filled lazily by the getter on first read, and replaced by every ReceiveData or handler
		/// call.
		/// </summary>
		private DataTable _gridViewTable = null;
		private bool _isPreviewSelected = true;
		private bool _canChooseFile = true;
		#region 构造
		public DataImport_NmDataViewModel()
		{
			this.ChooseFileCommand = new RelayCommand(ChooseFileHandler);
			this.CancelCommand = new RelayCommand<object>(CancelHandler);
			this.ImportCommand = new RelayCommand<object>(ImportHandler);
		}
		#endregion

		#region 公共方法-从datamanager调用
		/// <summary>
		/// 更新数据所关联的列信息
		/// </summary>
		public void UpdateColumns(String dataFile, String masdataFile)
		{
			// Unless both files exist, the call returns before touching any state, so the dialog
			// stays in new-import mode.
			if(!File.Exists(dataFile) || !File.Exists(masdataFile))
			{
				return;
			}
			_isUpdate = true;
			_dataFile = dataFile;
			_masdataFile = masdataFile;
			CanChooseFile = false;

			Dictionary<string, string> infoDic = new Dictionary<string, string>();
			Dictionary<string, Dictionary<string, string>> columnsDic = new Dictionary<string, Dictionary<string, string>>();

			// The field is set directly rather than through FilePath, so the CSV is not parsed
			// before the saved column settings are read; ReceiveData(columnsDic) below parses it
			// once, with them.
			_filePath = dataFile;
			OnPropertyChanged("FilePath");

			// Each info child must carry key and value attributes, and each columns child must
			// carry name, mapping and unit. A missing attribute throws from .Value, and a repeated
			// key or column name throws from Dictionary.Add; neither is caught here.
			XElement root = XDocument.Load(masdataFile).Element("ext-dataframe-meta");
			if(root != null)
			{
				XElement info = root.Element("info");
				if(info != null)
				{
					foreach(XElement entry in info.Elements())
					{
						infoDic.Add(entry.Attribute("key").Value, entry.Attribute("value").Value);
					}
				}
				XElement columnsXml = root.Element("columns");
				if(columnsXml != null)
				{
					foreach(var column in columnsXml.Elements())
					{
						Dictionary<string, string> settings = new Dictionary<string, string>();
						settings.Add("mapping", column.Attribute("mapping").Value);
						settings.Add("unit", column.Attribute("unit").Value);

						columnsDic.Add(column.Attribute("name").Value, settings);
					}
				}
			}

			//- ignore
			if(infoDic.Keys.Contains("ignore"))
			{
				// The value is restored directly, but Csv2dt overwrites IgnoreFlag with the first
				// character of the header when ReceiveData runs below.
				_ignoreFlag = infoDic["ignore"];
				OnPropertyChanged("IgnoreFlag");
			}

			//- column_row
			if(infoDic.Keys.Contains("column-row"))
			{
				// int.Parse throws FormatException on a non-integer value; the setter is bypassed
				// so the file is read only once, below.
				_rowOfColumnsName = int.Parse(infoDic["column-row"]);
				OnPropertyChanged("RowOfColumnsName");
			}

			//- 重设列设置，刷新表格内容
			ReceiveData(columnsDic);
		}
		#endregion

		#region 属性
		public string FilePath
		{
			get { return _filePath; }
			set
			{
				// Only a changed path re-parses, so picking the same file again keeps the current
				// grid and mappings.
				if (_filePath != value)
				{
					_filePath = value;
					OnPropertyChanged("FilePath");
					// Reading the file runs on the calling thread; GridViewTable and the column
					// collection are then set from there.
					ReceiveData();
				}
			}
		}
		public string IgnoreFlag
		{
			get { return _ignoreFlag; }
			set
			{
				if (_ignoreFlag != value)
				{
					// Null becomes "" so CreateMasdataFile always writes a string into the ignore
					// attribute.
					if (value == null)
					{
						_ignoreFlag = "";
					}
					else
					{
						_ignoreFlag = value;
					}
					OnPropertyChanged("IgnoreFlag");
				}
			}
		}
		public double RowOfColumnsName
		{
			get { return _rowOfColumnsName; }
			set
			{
				// For example, 0 or -3 becomes 1, so the first line of the file is treated as the
				// header.
				if (value < 1)
				{
					value = 1;
				}

				if (_rowOfColumnsName != value)
				{
					_rowOfColumnsName = value;
					// Re-reads with no saved settings, so every column is rebuilt and the mappings
					// and units chosen so far are discarded.
					ReceiveData();
					OnPropertyChanged("RowOfColumnsName");
				}
			}
		}
		public DataTable GridViewTable
		{
			get
			{
				if (_gridViewTable == null)
				{
					_gridViewTable = GetTable();
				}
				return _gridViewTable;
			}
			set
			{
				// The comparison is by reference, and GetTable builds a new table on every call,
				// so every refresh raises the notification.
				if (_gridViewTable != value)
				{
					_gridViewTable = value;
					OnPropertyChanged("GridViewTable");
				}
			}
		}

		public RelayCommand ChooseFileCommand { get; set; }
		public RelayCommand<object> CancelCommand { get; set; }
		public RelayCommand<object> ImportCommand { get; set; }
		public Visibility ColumnVisibility
		{
			get
			{
				Visibility result = Visibility.Visible;
				// Collapsed until a file path is set and at least one column has been parsed.
				if (string.IsNullOrEmpty(_filePath) ||
						_columnDataInfoCollection == null ||
						_columnDataInfoCollection.Count == 0)
				{
					result = Visibility.Collapsed;
				}
				return (result);
			}
		}
		/// <summary>
		/// 数据预览勾选
		/// </summary>
		public bool IsPreviewSelected
		{
			get
			{
				//- 默认选中预览
				if (string.IsNullOrEmpty(_filePath) ||
					_columnDataInfoCollection == null ||
					_columnDataInfoCollection.Count == 0)
				{
					// The stored flag is reset to true while nothing is loaded, so the next file
					// always opens with the preview checked.
					_isPreviewSelected = true;
				}
				return (_isPreviewSelected);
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
		/// <summary>
		/// 能否选择数据文件
		/// </summary>
		public bool CanChooseFile
		{
			get
			{
				return (_canChooseFile);
			}
			set
			{
				if (_canChooseFile != value)
				{
					_canChooseFile = value;
					OnPropertyChanged("CanChooseFile");
				}
			}
		}
		public ObservableCollection<NmColumnDataInfo> ColumnDataInfoCollection
		{
			get
			{
				// ColumnVisibility and IsPreviewSelected are derived from this collection. Reading
				// it after GetTable raises ColumnDataInfoCollection makes those two bindings
				// refresh as well.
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
		#endregion

		#region 命令
		/// <summary>
		/// 选择文件
		/// </summary>
		private void ChooseFileHandler()
		{
			// Load data file
			OpenFileDialog openFileDialog = DialogHelper.GetInstance().OpenFileDialog("Csv Files (*.csv)|*.csv");
			// ShowDialog returns bool?; only an explicit true sets FilePath, whose setter then
			// parses the chosen file.
			var result = openFileDialog.ShowDialog();

			if(result == true)
			{
				FilePath = openFileDialog.FileName;
			}
		}
		/// <summary>
		/// 取消
		/// </summary>
		private void CancelHandler(object sender)
		{
			// The command parameter is expected to be the dialog's RadWindow; closing is
			// marshalled onto the UI thread.
			RadWindow radWindow = sender as RadWindow;

			DispatcherHelper.UIDispatcher.Invoke(() =>
			{
				radWindow.Close();
			});
		}
		/// <summary>
		/// 导入数据
		/// </summary>
		private void ImportHandler(object sender)
		{
			RadWindow radWindow = sender as RadWindow;

			// Mapping is checked before units; either failure shows a message and returns with the
			// window still open.
			try
			{
				//- 参数验证
				if (!ValidateParamters())
				{
					DispatcherHelper.UIDispatcher.Invoke(() =>
					{
						PopupAlertUI(_("导入数据时必须指定 ID、DV 列"), "信息");
					});
					return;
				}

				//- 参数验证
				if (!ValidateUnitCheckResult())
				{
					DispatcherHelper.UIDispatcher.Invoke(() =>
					{
						PopupAlertUI(_("当前单位不支持"), "信息");
					});
					return;
				}

				//- 修改数据
				if (_isUpdate)
				{
					// Update mode only overwrites the existing .masdata; the CSV is not copied and
					// the project tree is left unchanged.
					CreateMasdataFile(_masdataFile);

					DispatcherHelper.UIDispatcher.Invoke(() =>
					{
						radWindow.Close();
					});
					return;
				}

				//- 创建数据项
				String zipFilePath = EnvironmentManager.ZipFilePath;
				String tempDir = Common.DataImportTempDirectory;
				if (!Directory.Exists(tempDir))
				{
					Directory.CreateDirectory(tempDir);
				}

				FileInfo fileInfo = new FileInfo(_filePath);
				// A fresh UUID names the temporary .masdata, so each import writes its own file in
				// the temp directory.
				String uuid = LinqToXmlHelper.GetNewUuid();
				String fileName = FileHelper.GetFileName(FilePath);
				String fileShortName = FileHelper.GetFileShortName(FilePath);
				String fileExtension = FileHelper.GetFileExtension(FilePath);

				// Storage file .masdata
				String masdataFile = tempDir + uuid + ".masdata";
				// The temp .masdata is written even when no project zip exists; in that case
				// nothing else is copied and the window just closes.
				CreateMasdataFile((masdataFile));


				if(File.Exists(zipFilePath))
				{
					// The short name is checked against the current project items; the final name
					// is rebuilt from the result plus the original extension, e.g. "data" +
					// ".csv".
					fileShortName = LinqToXmlHelper.CheckExtdataName(ProjectExplorer.ProjectItems, fileShortName);
					fileName = fileShortName + fileExtension;
					var abs_path = Path.GetDirectoryName(EnvironmentManager.ZipFilePath) + "\\" + fileName;
					UpdateExtDataItem(fileName, abs_path);

					// The copy is always UTF-8. Detected UTF-8 input is rewritten without a BOM;
					// any other detected encoding is decoded and written by File.WriteAllText with
					// Encoding.UTF8, which adds a BOM.
					var _encoding = EncodingHelper.GetType(new FileStream(_filePath, FileMode.Open, FileAccess.Read, FileShare.Read));
					Stream stream = new FileStream(_filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
					if (_encoding.BodyName == "utf-8")
					{
						StreamReader sr = new StreamReader(stream, new UTF8Encoding(false));
						var fileContent = sr.ReadToEnd();
						sr.Close();
						stream.Close();

						StreamWriter sw = new StreamWriter(Path.GetDirectoryName(EnvironmentManager.ZipFilePath) + "\\" + fileName, false, new UTF8Encoding(false));
						sw.Write(fileContent);
						sw.Close();
					}
					else
					{
						StreamReader sr = new StreamReader(stream, _encoding);
						File.WriteAllText(Path.GetDirectoryName(EnvironmentManager.ZipFilePath) + "\\" + fileName, sr.ReadToEnd(), Encoding.UTF8);
					}

					// File.Copy without overwrite throws if a .masdata of that name exists; the
					// catch below then reports it and closes the window.
					File.Copy(masdataFile, Path.GetDirectoryName(EnvironmentManager.ZipFilePath) + "\\" + Path.GetFileNameWithoutExtension(fileName) + ".masdata");
				}
			}
			catch (Exception exc)
			{
				// Any exception from the try block is logged, shown in a popup and the window
				// closes, including the one CreateMasdataFile rethrows.
				_logger.Error(exc);
				DispatcherHelper.UIDispatcher.Invoke(() =>
				{
					PopupAlertUI(exc.Message, "信息");
					radWindow.Close();
				});
				return;
			}

			DispatcherHelper.UIDispatcher.Invoke(() =>
			{
				radWindow.Close();
			});
		}
		#endregion

		#region 执行过程
		private void ReceiveData(Dictionary<string, Dictionary<string, string>> columnsDic = null)
		{
			// When columnsDic is given, saved mapping and unit values are applied to columns whose
			// names match.
			GridViewTable = GetTable(columnsDic: columnsDic);
		}
		
		/// <summary>
		/// 读取数据
		/// </summary>
		private DataTable Csv2dt(string filePath, int n)
		{
			n--;
			DataTable dataTable = new DataTable();
			string[] heads, rows;
			// A field is either a double-quoted run, with "" as an escaped quote, or any run of
			// non-commas, starting at line start or after a comma. For a,"b,c", the matches are a,
			// "b,c" with its quotes kept, and an empty last field.
			string regex = @"(?<=^|,)(""(?:[^""]|"""")*""|[^,]*)"; 

			var _encoding = EncodingHelper.GetType(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read));
			if (_encoding.BodyName == "utf-8")
			{
				_encoding = new UTF8Encoding(false);
			}
			
			StreamReader sr = new StreamReader(filePath, _encoding, false);
			int index1 = 0, index2 = 0;
			sr.Peek();

			// Lines are read until Peek reports no further character.
			while (sr.Peek() > 0)
			{
				index2++;
				string textLine = sr.ReadLine();
				byte[] buffer = Encoding.UTF8.GetBytes(textLine);
				// A leading UTF-8 byte order mark left in the line text is removed by dropping its
				// three bytes.
				if(buffer.Length >= 3 && buffer[0] == 0xef && buffer[1] == 0xbb && buffer[2] == 0xbf)
				{
					textLine = new UTF8Encoding(false).GetString(buffer, 3, buffer.Length - 3); 
				}

				// Lines before the header row are read but ignored.
				if (index2 >= n + 1)
				{
					if (index2 == n + 1)
					{
						MatchCollection _heads = Regex.Matches(textLine, regex);
						// The first character of the header becomes IgnoreFlag; e.g. #ID,TIME,DV
						// sets "#". An empty first field throws, and GetTable catches it and
						// returns an empty table.
						IgnoreFlag = _heads[0].Value.Substring(0, 1);

						foreach (Match mh in _heads)
						{
							// Names are trimmed of spaces. A repeated name makes Columns.Add throw
							// DuplicateNameException, which GetTable catches.
							dataTable.Columns.Add(mh.Value.Trim(' '));
						}
					}
					else
					{
						MatchCollection _rows = Regex.Matches(textLine, @"(?<=^|,)(""(?:[^""]|"""")*""|[^,]*)");

						index1 = 0;
						DataRow dataRow = dataTable.NewRow();
						foreach (Match mr in _rows)
						{
							// A line with more fields than the header throws when index1 passes
							// the last column, which empties the whole preview via GetTable's
							// catch. A line with fewer fields leaves the remaining cells DBNull.
							dataRow[index1] = mr.Value;
							index1 = index1 + 1;
						}
						dataTable.Rows.Add(dataRow);
					}
				}
			}
			sr.Close();
			return dataTable;
		}
		/// <summary>
		/// 读取表格
		/// </summary>
		private void ReadDataTableFromFile(string filePath)
		{
			Csv2dt(filePath, (int)_rowOfColumnsName);
		}

		/// <summary>
		/// 根据选择器类型读取数据，并将数据装载到表格中
		/// </summary>
		private DataTable GetTable(bool refreshColumns = true, Dictionary<string, Dictionary<string, string>> columnsDic = null)
		{
			// With no file, null is returned and GridViewTable stays null.
			if (string.IsNullOrEmpty(_filePath) || !File.Exists(_filePath))
			{
				return (null);
			}

			DataTable datatable = null;
			try
			{
				datatable = Csv2dt(_filePath, (int)_rowOfColumnsName);

				// Unit and type edits take this path. The existing column objects are kept and
				// only captions are changed; e.g. key CONC with unit ng/mL shows as "CONC
				// (ng/mL)", while "None" or an empty unit leaves the name as is.
				if (refreshColumns == false && _columnDataInfoCollection != null)
				{
					// Redefine columns
					foreach (var dj in _columnDataInfoCollection)
					{
						String unit = dj.Unit;
						if (unit == "None")
						{
							unit = "";
						}
						if (unit != "")
						{
							datatable.Columns[dj.Key].ColumnName = dj.Key + " (" + unit + ")";
						}
					}
					return (datatable);
				}

				// A full refresh replaces the collection, so earlier edits survive only when
				// columnsDic supplies them.
				_columnDataInfoCollection = new ObservableCollection<NmColumnDataInfo>();

				foreach (DataColumn dc in datatable.Columns)
				{
					NmColumnDataInfo dji;
					// Both the no-dictionary case and a column name missing from the dictionary
					// give an empty unit and a null mapping.
					if (columnsDic == null)
					{
						dji = new NmColumnDataInfo(dc.ColumnName, "", _columnDataInfoCollection, UpdateUnitHandler, UpdateDataTypeHandler, null);
					}
					else if (columnsDic.Keys.Contains(dc.ColumnName))
					{
						dji = new NmColumnDataInfo(
									dc.ColumnName,
									columnsDic[dc.ColumnName]["unit"],
									_columnDataInfoCollection,
									UpdateUnitHandler,
									UpdateDataTypeHandler,
									columnsDic[dc.ColumnName]["mapping"]);

					}
					else
					{
						dji = new NmColumnDataInfo(dc.ColumnName, "", _columnDataInfoCollection, UpdateUnitHandler, UpdateDataTypeHandler, null);
					}
					_columnDataInfoCollection.Add(dji);
				}
				OnPropertyChanged("ColumnDataInfoCollection");
			}
			catch
			{
				// On any parse failure the columns are cleared and an empty table is returned, so
				// the grid shows nothing rather than stale data.
				if (_columnDataInfoCollection != null)
				{
					_columnDataInfoCollection.Clear();
				}
				OnPropertyChanged("ColumnVisibility");
				OnPropertyChanged("IsPreviewSelected");
				return (new DataTable());
			}
			return datatable;
		}
		#endregion

		#region 事件
		/// <summary>
		/// 更新单位
		/// </summary>
		private bool UpdateUnitHandler(string name, string dataType, string unit)
		{
			// The arguments are not used; the file is re-read keeping the current columns so
			// captions pick up the new unit, and the handler always returns true.
			GridViewTable = GetTable(false);
			return (true);
		}
		/// <summary>
		/// 更新类型
		/// </summary>
		private bool UpdateDataTypeHandler(string name, string dataType, string unit)
		{
			// Same re-read as UpdateUnitHandler, triggered by a data-type edit; it also always
			// returns true.
			GridViewTable = GetTable(false);
			return (true);
		}
		#endregion

		#region 其它
		/// <summary>
		/// 验证导入数据参数
		/// </summary>
		private bool ValidateParamters()
		{
			bool hasID = false, hasDV = false;
			// ID and DV are matched as literal strings. Each must appear at least once, repeats
			// are allowed, and an empty collection fails.
			foreach (NmColumnDataInfo dj in _columnDataInfoCollection)
			{
				if (dj.SelectedMapping == "ID")
				{
					hasID = true;
				}
				if (dj.SelectedMapping == "DV")
				{
					hasDV = true;
				}
			}
			return (hasDV && hasID);
		}
		private bool ValidateUnitCheckResult()
		{
			// A single column whose unit failed its check blocks the whole import.
			foreach (NmColumnDataInfo dj in _columnDataInfoCollection)
			{
				if (dj.UnitCheckResult == false)
					return false;
			}
			return true;
		}
		private void CreateMasdataFile(String filePath)
		{
			// Writes the layout UpdateColumns reads back: info entries with key and value
			// attributes, and columns with name, mapping and unit, so saved settings round-trip.
			XDocument doc = null;

			try
			{
				//- 初始化
				doc = new XDocument();
				doc.Declaration = new XDeclaration("1.0", "UTF-8", null);

				XElement rootElement = new XElement("ext-dataframe-meta");
				rootElement.SetAttributeValue("class", "NONMEN");
				doc.Add(rootElement);

				//- info
				XElement infoElement = new XElement("info");
				rootElement.Add(infoElement);

				XElement filetype = new XElement("attribute");
				filetype.SetAttributeValue("key", "filetype");
				filetype.SetAttributeValue("type", "string");
				// The extension is stored without its dot, e.g. ".csv" becomes "csv".
				filetype.SetAttributeValue("value", Path.GetExtension(_filePath).Remove(0, 1));
				infoElement.Add(filetype);

				XElement ignore = new XElement("attribute");
				ignore.SetAttributeValue("key", "ignore");
				ignore.SetAttributeValue("type", "string");
				ignore.SetAttributeValue("value", _ignoreFlag);
				infoElement.Add(ignore);

				XElement columnrow = new XElement("attribute");
				columnrow.SetAttributeValue("key", "column-row");
				columnrow.SetAttributeValue("type", "integer");
				// A whole number such as 3 is written as "3", which the int.Parse in UpdateColumns
				// reads back.
				columnrow.SetAttributeValue("value", _rowOfColumnsName.ToString());
				infoElement.Add(columnrow);

				//- 列类型
				XElement columnsElement = new XElement("columns");
				rootElement.Add(columnsElement);

				foreach (NmColumnDataInfo ci in _columnDataInfoCollection)
				{
					XElement columnElement = new XElement("column");
					columnElement.SetAttributeValue("name", ci.Key);

					//- 将i18n的值恢复成非国际化的值入库
					if(ci.SelectedMapping == Resources.Regressor)
					{
						// Localized mapping labels are turned back into fixed stored keys; any
						// other selection, such as ID or DV, is stored exactly as shown.
						columnElement.SetAttributeValue("mapping", "regressor");
					}
					else if(ci.SelectedMapping == Resources.CategoricalCovariate)
					{
						columnElement.SetAttributeValue("mapping", "categorical_covariate");
					}
					else if (ci.SelectedMapping == Resources.ContinueCovariate)
					{
						columnElement.SetAttributeValue("mapping", "continous_covariate");
					}
					else if (ci.SelectedMapping == Resources.Ignore)
					{
						columnElement.SetAttributeValue("mapping", "ignore");
					}
					else if (ci.SelectedMapping == Resources.None)
					{
						columnElement.SetAttributeValue("mapping", "None");
						
					}
					else
					{
						columnElement.SetAttributeValue("mapping", ci.SelectedMapping);
					}

					columnElement.SetAttributeValue("unit", ci.Unit);
					columnsElement.Add(columnElement);
				}

				//- Storage mixData file
				if (File.Exists(filePath))
				{
					// An existing file is deleted before saving. The catch below only logs and
					// rethrows, so ImportHandler reports the error.
					File.Delete(filePath);
				}
				doc.Save(filePath);

			}
			catch (Exception e)
			{
				_logger.Error(e);
				throw;
			}
		}

		private void UpdateExtDataItem(String fileName, String abs_path)
		{
			// Every DataPojo child of every top-level project item that lacks an entry with this
			// file name receives its own NONMEN node.
			foreach (var pojo in ProjectExplorer.ProjectItems)
			{
				foreach (var child in pojo.Child)
				{
					if (child is DataPojo)
					{
						DataPojo table = child as DataPojo;
						// Names are compared exactly, so an entry differing only in letter case
						// does not count as a match.
						var _match = table.Child.Where(m => m.Name == fileName);
						if (_match.FirstOrDefault() == null)
						{
							ProjectExplorerViewModel.AddProjectNode(new ExtDataPojo()
							{
								Type = "NONMEN",
								Name = fileName,
								AbsPath = abs_path,
								RelPath = fileName
							}, table);
						}
					}
				}
			}
		}
		#endregion
	}
}
