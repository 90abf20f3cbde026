/*
 * Shows a CSV file in a Telerik RadSpreadsheet and writes edits back to the same path. Setting
 * CsvFilePath triggers LoadCsvfile. LoadCsvfile detects the file's encoding and imports the file
 * through one static CsvFormatProvider. It then adds a filter, frozen header row, styling and
 * unlocked data cells, and protects the sheet. Cell value edits reach Cells_CellPropertyChanged,
 * which marks the enclosing document as unsaved. SaveCsvFile exports the workbook over the file.
 * Because the provider is shared by every instance, its Encoding is set again before each import
 * and each export.
 */
using DravoLio.Managers;
using DravoLio.Utilities.Helpers;
using NGettext.Wpf;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.TextBased.Csv;
using Telerik.Windows.Documents.Spreadsheet.Model;
using Telerik.Windows.Documents.Spreadsheet.Model.DataValidation;
using Telerik.Windows.Documents.Spreadsheet.Model.Protection;
using Telerik.Windows.Documents.Spreadsheet.PropertySystem;
using Telerik.Windows.Documents.Spreadsheet.Utilities;

namespace DravoLio.Views
{
    /// <summary>
    /// CsvSpreadsheet.xaml 的交互逻辑
    /// </summary>
    public partial class CsvSpreadsheet : UserControl
    {
        //CsvFilePathProperty相关
        public static DependencyProperty CsvFilePathProperty = DependencyProperty.Register("CsvFilePath", typeof(String), typeof(CsvSpreadsheet));

        /// <summary>
        /// Setting this property reloads the spreadsheet through the value-changed hook registered
        /// in the constructor, so assigning a path is how a file gets loaded.
        /// </summary>
        public String CsvFilePath
        {
            get { return (String)GetValue(CsvFilePathProperty); }
            set
            {
                SetValue(CsvFilePathProperty, value);
            }
        }
        

        //CsvFileFormatProvider，csv通用FormatProvider，跨实例保持单例
        private static CsvFormatProvider _csvFormatProvider = new CsvFormatProvider();

        /// <summary>
        /// Holds the CsvRadSpreadsheetStyle applied to the spreadsheet on every load, whether or
        /// not a file exists.
        /// </summary>
        private ResourceDictionary _resourceDictionary;

        private RadSpreadsheet _spreadsheet;
        /// <summary>
        /// Returns null until LoadCsvfile has run at least once, because _spreadsheet is only
        /// assigned there.
        /// </summary>
        public RadSpreadsheet Spreadsheet
        {
            get { return _spreadsheet; }
        }

        private ResourceDictionary _inputResourceDictionary;

        public CsvSpreadsheet()
        {
            InitializeComponent();

            // With the default false, LoadCsvfile changes only the visible width and leaves the
            // visible row count as it is.
            this.RowsLimite = false;
            //获取资源字典
            _resourceDictionary = new ResourceDictionary() { Source = new Uri(@"\Views\Resources\CsvSpreadsheet_Resources.xaml", UriKind.Relative) };
            _inputResourceDictionary = new ResourceDictionary() { Source = new Uri(@"\Views\Resources\Input_Resources.xaml", UriKind.Relative) };

            //监视CsvFilePath/CurrentPane/CurrentFileIsSaved属性变化
            DependencyPropertyDescriptor.FromProperty(CurrentPaneProperty, typeof(CsvSpreadsheet)).AddValueChanged(this, (o, e) =>
            {
                var csvSpreadsheet = (CsvSpreadsheet)o;
            });
            DependencyPropertyDescriptor.FromProperty(CurrentFileIsSavedProperty, typeof(CsvSpreadsheet)).AddValueChanged(this, (o, e) =>
            {
                var csvSpreadsheet = (CsvSpreadsheet)o;
            });
            DependencyPropertyDescriptor.FromProperty(CsvFilePathProperty, typeof(CsvSpreadsheet)).AddValueChanged(this, (o, e) =>
            {
                // Every change of CsvFilePath, including a change back to a path seen before,
                // re-imports the file and rebuilds all formatting.
                var csvSpreadsheet = (CsvSpreadsheet)o;
                //加载电子表格
                csvSpreadsheet.LoadCsvfile();
            });
            // Subscribes only to the worksheet that is active at construction; LoadCsvfile
            // replaces the workbook and subscribes again on the imported sheet.
            AttachToCellPropertyChangedEvent(csvSpreadsheet);

        }
        /// <summary>
        /// 加载Csv文件
        /// </summary>
        public void LoadCsvfile()
        {
            // A null, empty or missing path only applies the blank-document style and returns,
            // leaving any previously loaded workbook in place.
            if (string.IsNullOrEmpty(this.CsvFilePath) || !File.Exists(this.CsvFilePath))
            {
                //默认RadSpreadsheet空白文档样式
                _spreadsheet = this.csvSpreadsheet;
                // NaN makes WPF size the control to its content, because the number of rows is not
                // known in advance.
                _spreadsheet.Height = double.NaN; //数据行数不定，调整Spreadsheet高度
                _spreadsheet.Style = (Style)_resourceDictionary["CsvRadSpreadsheetStyle"];
                return;
            }
            //csv格式文件，进行处理后导入
            _spreadsheet = this.csvSpreadsheet;
            _spreadsheet.Height = double.NaN; //数据行数不定，调整Spreadsheet高度
            _spreadsheet.Style = (Style)_resourceDictionary["CsvRadSpreadsheetStyle"];

            //获取csv文件的编码
            Encoding encodingType = EncodingHelper.GetType(new FileStream(this.CsvFilePath, FileMode.Open,
                                                              FileAccess.Read, FileShare.Read));
            // A detected UTF-8 encoding is replaced with an instance that has no byte-order-mark
            // preamble; any other detected encoding is used as returned.
            if (encodingType.BodyName == "utf-8")
            {
                encodingType = new UTF8Encoding(false);
            }

            // The provider is static, and SaveCsvFile sets its encoding to UTF-8, so this
            // assignment has to happen before every import.
            _csvFormatProvider.Settings.Encoding = encodingType;
            
            //导入csv文件
            using (Stream csvStream = new FileStream(this.CsvFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // Import builds a new workbook, so handlers and formatting tied to the previous
                // workbook no longer apply to what is shown.
                _spreadsheet.Workbook = _csvFormatProvider.Import(csvStream);

                //格式化csv文件
                _spreadsheet.Workbook.History.IsEnabled = false; //关闭历史记录功能
                // Row 0 holds the CSV header, so its label is blanked and data rows are numbered
                // from 1.
                _spreadsheet.ActiveWorksheet.HeaderNameRenderingConverter = new CustomNameConverter(); //修改列标签命名：A，1
                var worksheet = _spreadsheet.ActiveWorksheet;

                // The filter covers the whole used range, so the first row serves as the header
                // that carries the filter buttons.
                var filterRange = worksheet.UsedCellRange;
                worksheet.Filter.FilterRange = filterRange;

                // 增加标题行列宽以显示排序按钮
                for (int col = worksheet.UsedCellRange.FromIndex.ColumnIndex; col <= worksheet.UsedCellRange.ToIndex.ColumnIndex; col++)
                {
                    // Each used column is widened by 30 to make room for the sort button, keeping
                    // its IsCustom flag; a width of 64 becomes 94.
                    RangePropertyValue<ColumnWidth> range = worksheet.Columns[col].GetWidth();
                    double width = range.Value.Value + 30;
                    worksheet.Columns[col].SetWidth(new ColumnWidth(width, range.Value.IsCustom));
                }
                // 过滤时冻结首行
                _spreadsheet.Workbook.ActiveWorksheet.ViewState.FreezePanes(1, 0);

                //解锁csv文件表格区域
                worksheet.Cells[new CellIndex(1, 0), worksheet.UsedCellRange.ToIndex].SetIsLocked(false);

                //CustomizeCellAreaStyle
                var tableCustomStyle = _spreadsheet.Workbook.Styles[SpreadsheetDefaultValues.DefaultStyleName];
                // Style changes are batched between BeginUpdate and EndUpdate, so every property
                // set below must stay before the EndUpdate call.
                tableCustomStyle.BeginUpdate();

                // The default cell fill follows the application theme: the palette's read-only
                // background in Dark, opaque white otherwise.
                if (EnvironmentManager.DravolioEnvironment.CurrrentTheme == Managers.Theme.Dark)
                {
                    tableCustomStyle.Fill = PatternFill.CreateSolidFill(new Telerik.Windows.Documents.Spreadsheet.Model.ThemableColor(Telerik.Windows.Controls.VisualStudio2013Palette.Palette.ReadOnlyBackgroundColor));
                }
                else
                {
                    tableCustomStyle.Fill = PatternFill.CreateSolidFill(new Telerik.Windows.Documents.Spreadsheet.Model.ThemableColor((Color)ColorConverter.ConvertFromString("#FFFFFFFF")));
                }
     

                // Only the right edge is transparent, so neighbouring cells show a single visible
                // line between them.
                CellBorder transparentBorder = new CellBorder(CellBorderStyle.Thin, new ThemableColor(Colors.Transparent));
                CellBorder autoColorBorder = new CellBorder(CellBorderStyle.Thin, new ThemableColor(Telerik.Windows.Controls.VisualStudio2013Palette.Palette.ReadOnlyBorderColor));
                tableCustomStyle.LeftBorder = autoColorBorder;
                tableCustomStyle.TopBorder = autoColorBorder;
                tableCustomStyle.RightBorder = transparentBorder;
                tableCustomStyle.BottomBorder = autoColorBorder;
                var foregroundColor = Telerik.Windows.Controls.VisualStudio2013Palette.Palette.DefaultForegroundColor;
                tableCustomStyle.ForeColor = new ThemableColor(foregroundColor);

                // Only the Dark theme gets a custom selection stroke; other themes keep the
                // control's default.
                if (EnvironmentManager.DravolioEnvironment.CurrrentTheme == Managers.Theme.Dark)
                {
                    //设置暗色主题下，电子表格选中单元的描边颜色
                    Brush highlightSelectionStroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF808393"));
                    _spreadsheet.SelectionStroke = highlightSelectionStroke;
                }

                tableCustomStyle.EndUpdate();

                //首行设置灰色背景及边框
                IFill fill = PatternFill.CreateSolidFill(new
                Telerik.Windows.Documents.Spreadsheet.Model.ThemableColor
                (Telerik.Windows.Controls.VisualStudio2013Palette.Palette.ReadOnlyBackgroundColor));

                // ColumnCount counts columns, so index right_col is one past the last used column.
                int right_col = worksheet.UsedCellRange.ColumnCount;

                // 设置列标签样式
                _spreadsheet.ActiveWorksheet.Cells[new CellIndex(0, 0), new CellIndex(0, right_col - 1)].SetFill(fill);
                // Row 0 gets the grey fill and bold text, so the header row stands out from the
                // data rows.
                _spreadsheet.ActiveWorksheet.Cells[new CellIndex(0, 0), new CellIndex(0, right_col - 1)].SetIsBold(true);
                autoColorBorder = new CellBorder(CellBorderStyle.Thin, new ThemableColor(Telerik.Windows.Controls.VisualStudio2013Palette.Palette.ReadOnlyBorderColor));
                transparentBorder = new CellBorder(CellBorderStyle.Thin, new ThemableColor(Colors.Transparent));
                // The first six borders, the four edges and the inside lines, use the palette
                // border colour; the last two, the diagonals, are transparent.
                var borders = new CellBorders(autoColorBorder, autoColorBorder, autoColorBorder, autoColorBorder, autoColorBorder, autoColorBorder, transparentBorder, transparentBorder);
                // Borders are set on whole columns, so rows below the data also show them.
                _spreadsheet.ActiveWorksheet.Columns[0, right_col - 1].SetBorders(borders);

                // The visible width is the used column count plus 10 empty columns; 5 CSV columns
                // give a visible width of 15.
                int more = 10;
                // When RowsLimite is true, the visible rows are cut to the used row count, so a
                // 100-row file shows 100 rows. When false, only the width changes and the current
                // height is kept.
                if (this.RowsLimite)
                {
                    _spreadsheet.VisibleSize = new SizeI(worksheet.UsedCellRange.ColumnCount + more, worksheet.UsedCellRange.RowCount);
                }
                else
                {
                    // The current size is read, its width replaced and the value assigned back, so
                    // the existing visible height survives.
                    var size = _spreadsheet.VisibleSize;
                    size.Width = worksheet.UsedCellRange.ColumnCount + more;
                    _spreadsheet.VisibleSize = size;
                    // Unlocks every used column except the last one; with a single column nothing
                    // is unlocked.
                    if (worksheet.UsedCellRange.ColumnCount > 1)
                        worksheet.Columns[0, worksheet.UsedCellRange.ColumnCount - 2].SetIsLocked(false);
                    
                }

                //对RadSpreadsheet修改事件处理有关问题：https://www.telerik.com/forums/custom-autofilter-header,RadSpreadsheet-L2020.2.610-Core/page/2#13191650
                _spreadsheet.ActiveWorksheet.Cells.CellPropertyChanged += Cells_CellPropertyChanged;

                //sheet只读
                _spreadsheet.ActiveWorksheet.Protect("telerik", new WorksheetProtectionOptions(false, false, false, false, false, false, false, true, true));


                // History is turned back on only after formatting, so none of the formatting steps
                // above can be undone by the user.
                _spreadsheet.Workbook.History.IsEnabled = true;
            }
        }
        /// <summary>
        /// 保存Csv文件
        /// </summary>
        public void SaveCsvFile()
        {
            // Saving only overwrites an existing file; without a valid path on disk nothing is
            // written.
            if (string.IsNullOrEmpty(this.CsvFilePath) || !File.Exists(this.CsvFilePath))
            {
                return;
            }
            var spreadsheet = _spreadsheet;
            // If the file is reported as open in another program, the user is told to close it and
            // nothing is written.
            if (FileHelper.CheckFileHasAlreadyOpened(CsvFilePath))
            {
                ResourceDictionary resourceDictionary = new ResourceDictionary() { Source = new Uri(@"\Views\Resources\Resources.xaml", UriKind.Relative) };
                RadWindow.Alert(new DialogParameters
                {
                    Header = Translation._("信息"),
                    Content = Translation._("该文件已在其他程序中打开，请关闭其他程序并重新在 DravoLio 中打开该文件。"),
                    OkButtonContent = Translation._("确定"),
                    Owner = Application.Current.MainWindow,
                    WindowStyle = (Style)resourceDictionary["CustomizedWindowStyle"],
                    ContentStyle = (Style)resourceDictionary["CustomizedRadAlertStyle"],
                });
                return;
            }
            //覆盖csv文件(Trunc mode)
            using (Stream csvStream = new FileStream(this.CsvFilePath, FileMode.Create))
            {
                // Export always uses UTF-8, whatever encoding was detected at load, and this
                // setting stays on the shared provider until the next import changes it.
                _csvFormatProvider.Settings.Encoding = Encoding.UTF8;
                // FileMode.Create truncates the file, so the exported workbook fully replaces the
                // old content.
                _csvFormatProvider.Export(spreadsheet.Workbook, csvStream);
            }

        }

        /// <summary>
        /// Subscribes only to the active worksheet of the given spreadsheet; sheets added or
        /// activated later are not covered.
        /// </summary>
        public void AttachToCellPropertyChangedEvent(RadSpreadsheet spreadsheet)
        {
            spreadsheet.ActiveWorksheet.Cells.CellPropertyChanged += this.Cells_CellPropertyChanged;
        }
        /// <summary>
        /// Only value changes count as edits; style or other property changes leave the document
        /// state alone.
        /// </summary>
        private void Cells_CellPropertyChanged(object sender, CellPropertyChangedEventArgs e)
        {
            if (e.Property == CellPropertyDefinitions.ValueProperty)
            {
                // Walks up the visual tree to the hosting document; when the control is not inside
                // one, the edit is not recorded.
                var tabItem = this.ParentOfType<SpreadsheetCustomCsvDataDocument>();
                if (tabItem is not null)  //光标最开始就定位到删除文件右上角的关闭按钮，会导致tabItem为null导致Before_DropDataToRootUsingDirectPosition事件抛出异常
                {
                    var customCsvSpreadsheetViewModel = (ViewModels.DocumentViewModelBase)tabItem.DataContext;
                    // Marks the view model as Fixed_UnSaved and then sets CurrentFileIsSaved to
                    // true.
                    customCsvSpreadsheetViewModel.DocumentState = ViewModels.DocumentViewModelBase.DocumentPaneState.Fixed_UnSaved;
                    this.CurrentFileIsSaved = true;
                }
            }

        }

        /// <summary>
        /// Registered without metadata, so the default is null; the constructor's value-changed
        /// hook on it takes no further action.
        /// </summary>
        public static DependencyProperty CurrentPaneProperty = DependencyProperty.Register("CurrentPane", typeof(RadPane), typeof(CsvSpreadsheet));

        public RadPane CurrentPane
        {
            get { return (RadPane)GetValue(CurrentPaneProperty); }
            set
            {
                SetValue(CurrentPaneProperty, value);
            }
        }


        //Csv文件当前保存状态
        public static DependencyProperty CurrentFileIsSavedProperty = DependencyProperty.Register("CurrentFileIsSaved", typeof(System.Boolean), typeof(CsvSpreadsheet));

        public System.Boolean CurrentFileIsSaved
        {
            get { return (System.Boolean)GetValue(CurrentFileIsSavedProperty); }
            set
            {
                SetValue(CurrentFileIsSavedProperty, value);
            }
        }

        // 是否设置Csv展示的最大行数
        public static DependencyProperty RowsLimiteProperty = DependencyProperty.Register("RowsLimite", typeof(System.Boolean), typeof(CsvSpreadsheet));

        /// <summary>
        /// Read only inside LoadCsvfile, so a change takes effect on the next load, not on the
        /// sheet already shown.
        /// </summary>
        public System.Boolean RowsLimite
        {
            get { return (System.Boolean)GetValue(RowsLimiteProperty); }
            set
            {
                SetValue(RowsLimiteProperty, value);
            }
        }

        /// <summary>
        /// Row 0 gets an empty label and every other row its own zero-based index as text, so the
        /// first data row, index 1, is labelled "1".
        /// </summary>
        private class CustomNameConverter : HeaderNameRenderingConverterBase
        {
            protected override string ConvertRowIndexToNameOverride(HeaderNameRenderingConverterContext context, int rowIndex)
            {
                if (rowIndex == 0)
                    return "";
                return rowIndex.ToString();
            }
        }
    }
}
