// Stands in here for Telerik UI for WPF (spreadsheet control: shows and edits the active worksheet of a Workbook); written for this code base, not the maker's code.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls.Spreadsheet;
using Telerik.Windows.Controls.Spreadsheet.Worksheets;
using Telerik.Windows.Documents.Spreadsheet.Model;
using Telerik.Windows.Documents.Spreadsheet.PropertySystem;
using Telerik.Windows.Documents.Spreadsheet.Utilities;

namespace Telerik.Windows.Documents.Spreadsheet.Utilities
{
    /// <summary>Integer size (columns x rows).</summary>
    public struct SizeI
    {
        public SizeI(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; set; }
        public int Height { get; set; }
    }
}

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Spreadsheet control: holds a Workbook and shows its active worksheet in a worksheet editor.
    /// </summary>
    public class RadSpreadsheet : ContentControl
    {
        private Workbook workbook;
        private RadWorksheetEditor activeEditor;
        private SizeI visibleSize = new SizeI(SpreadsheetDefaultValues.ColumnCount, SpreadsheetDefaultValues.RowCount);

        public RadSpreadsheet()
        {
            CommandDescriptors = new SpreadsheetCommandDescriptors(this);
            Workbook = CreateDefaultWorkbook();
            Loaded += (s, e) => { if (activeEditor == null) RebuildEditor(); };
        }

        private static Workbook CreateDefaultWorkbook()
        {
            var book = new Workbook();
            book.Worksheets.Add();
            book.ActiveSheet = book.Worksheets[0];
            book.History.Clear();
            return book;
        }

        /// <summary>The document shown. Setting it replaces the worksheet editor (ActiveSheetEditorChanged).</summary>
        public Workbook Workbook
        {
            get { return workbook; }
            set
            {
                if (ReferenceEquals(workbook, value)) return;
                if (workbook != null) workbook.ActiveSheetChanged -= OnActiveSheetChanged;
                workbook = value ?? CreateDefaultWorkbook();
                if (workbook.Worksheets.Count == 0) workbook.Worksheets.Add();
                workbook.ActiveSheetChanged += OnActiveSheetChanged;
                RebuildEditor();
                WorkbookChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public Worksheet ActiveWorksheet
        {
            get { return workbook?.ActiveWorksheet; }
            set { if (workbook != null) workbook.ActiveWorksheet = value; }
        }

        public Sheet ActiveSheet
        {
            get { return workbook?.ActiveSheet; }
            set { if (workbook != null) workbook.ActiveSheet = value; }
        }

        public RadWorksheetEditor ActiveWorksheetEditor => activeEditor;

        public SpreadsheetCommandDescriptors CommandDescriptors { get; }

        public Brush SelectionStroke { get; set; } = Brushes.Green;

        /// <summary>How many columns (Width) and rows (Height) the editor shows at most.</summary>
        public SizeI VisibleSize
        {
            get { return visibleSize; }
            set
            {
                visibleSize = value;
                activeEditor?.Refresh();
            }
        }

        public event EventHandler ActiveSheetEditorChanged;
        public event EventHandler ActiveSheetChanged;
        public event EventHandler WorkbookChanged;

        private void OnActiveSheetChanged(object sender, EventArgs e)
        {
            RebuildEditor();
            ActiveSheetChanged?.Invoke(this, EventArgs.Empty);
        }

        private void RebuildEditor()
        {
            activeEditor?.Detach();
            var sheet = ActiveWorksheet;
            activeEditor = sheet == null ? null : new RadWorksheetEditor(this, sheet);
            Content = activeEditor;
            ActiveSheetEditorChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Telerik.Windows.Controls.Spreadsheet
{
    /// <summary>Keyboard shortcuts of a sheet editor.</summary>
    public class SheetEditorKeyBindings
    {
        private readonly UIElement owner;

        internal SheetEditorKeyBindings(UIElement owner)
        {
            this.owner = owner;
        }

        public void RegisterCommand(ICommand command, Key key, ModifierKeys modifierKeys, object commandParameter = null)
        {
            owner.InputBindings.Add(new KeyBinding(command, key, modifierKeys) { CommandParameter = commandParameter });
        }    }

    public class CommandDescriptor
    {
        internal CommandDescriptor(ICommand command)
        {
            Command = command;
        }

        public ICommand Command { get; }
        public bool IsEnabled { get; set; } = true;
    }

    /// <summary>The spreadsheet commands the callers run (undo/redo and clipboard).</summary>
    public class SpreadsheetCommandDescriptors
    {
        internal SpreadsheetCommandDescriptors(RadSpreadsheet owner)
        {
            Undo = new CommandDescriptor(new DelegateCommand(p => { owner.Workbook?.History.Undo(); }));
            Redo = new CommandDescriptor(new DelegateCommand(p => { owner.Workbook?.History.Redo(); }));
            Copy = new CommandDescriptor(new DelegateCommand(p => owner.ActiveWorksheetEditor?.CopySelection()));
            Cut = new CommandDescriptor(new DelegateCommand(p => owner.ActiveWorksheetEditor?.CutSelection()));
            Paste = new CommandDescriptor(new DelegateCommand(p => owner.ActiveWorksheetEditor?.Paste()));
        }

        public CommandDescriptor Undo { get; }
        public CommandDescriptor Redo { get; }
        public CommandDescriptor Copy { get; }
        public CommandDescriptor Cut { get; }
        public CommandDescriptor Paste { get; }
    }

    /// <summary>Base of the sheet editors: key bindings and the owning spreadsheet.</summary>
    public abstract class RadSheetEditorBase : ContentControl
    {
        protected RadSheetEditorBase(RadSpreadsheet owner)
        {
            Owner = owner;
            KeyBindings = new SheetEditorKeyBindings(this);
        }

        public RadSpreadsheet Owner { get; }

        public SheetEditorKeyBindings KeyBindings { get; }
    }
}

namespace Telerik.Windows.Controls.Spreadsheet.Worksheets
{
    /// <summary>The selected cells of a worksheet editor.</summary>
    public class Selection
    {
        private readonly NormalWorksheetEditorPresenter grid;

        internal Selection(NormalWorksheetEditorPresenter grid)
        {
            this.grid = grid;
        }

        /// <summary>Each selected block of cells (one range per selected cell here).</summary>
        public IEnumerable<CellRange> SelectedRanges
        {
            get
            {
                var cells = grid.SelectedCells.Select(grid.ToCellIndex).Where(i => i != null).ToList();
                if (cells.Count == 0 && grid.CurrentCell.IsValid)
                {
                    var current = grid.ToCellIndex(grid.CurrentCell);
                    if (current != null) cells.Add(current);
                }
                return cells.Select(i => new CellRange(i, i)).ToList();
            }
        }

        /// <summary>The bounding range of the selection (A1 when nothing is selected).</summary>
        public CellRange ActiveRange
        {
            get
            {
                var ranges = SelectedRanges.ToList();
                if (ranges.Count == 0) return new CellRange(0, 0, 0, 0);
                return new CellRange(ranges.Min(r => r.FromIndex.RowIndex), ranges.Min(r => r.FromIndex.ColumnIndex),
                    ranges.Max(r => r.ToIndex.RowIndex), ranges.Max(r => r.ToIndex.ColumnIndex));
            }
        }
    }

    /// <summary>The grid that presents the cells of a worksheet (a DataGrid over a table of the values).</summary>
    public class NormalWorksheetEditorPresenter : DataGrid
    {
        internal CellIndex ToCellIndex(DataGridCellInfo info)
        {
            if (!(info.Item is DataRowView row) || info.Column == null) return null;
            int r = row.Row.Table.Rows.IndexOf(row.Row);
            int c = Columns.IndexOf(info.Column);
            return r < 0 || c < 0 ? null : new CellIndex(r, c);
        }
    }

    /// <summary>Shows the active worksheet and writes edits back to it (locked cells stay read-only on a protected sheet).</summary>
    public class RadWorksheetEditor : RadSheetEditorBase
    {
        private readonly Worksheet worksheet;
        /// <summary>
        /// This stub draws the sheet with a plain WPF DataGrid over a DataTable of raw text values,
        /// so cell formatting, merged cells and row heights of the model are not shown, unlike the
        /// Telerik editor.
        /// </summary>
        private readonly NormalWorksheetEditorPresenter grid = new NormalWorksheetEditorPresenter();
        private bool writing;
        private DataTable table;

        internal RadWorksheetEditor(RadSpreadsheet owner, Worksheet worksheet) : base(owner)
        {
            this.worksheet = worksheet;
            Selection = new Selection(grid);
            grid.AutoGenerateColumns = false;
            grid.CanUserAddRows = false;
            grid.CanUserDeleteRows = false;
            grid.CanUserSortColumns = false;
            grid.CanUserReorderColumns = false;
            grid.SelectionUnit = DataGridSelectionUnit.CellOrRowHeader;
            grid.HeadersVisibility = DataGridHeadersVisibility.All;
            grid.LoadingRow += (s, e) => e.Row.Header = RowName(e.Row.GetIndex());
            grid.BeginningEdit += OnBeginningEdit;
            grid.CellEditEnding += OnCellEditEnding;
            Content = grid;
            worksheet.Cells.CellPropertyChanged += OnCellPropertyChanged;
            Refresh();
        }

        public Worksheet Worksheet => worksheet;

        public Selection Selection { get; }

        internal void Detach()
        {
            worksheet.Cells.CellPropertyChanged -= OnCellPropertyChanged;
        }

        private HeaderNameRenderingConverterBase Names => worksheet.HeaderNameRenderingConverter ?? new HeaderNameRenderingConverterBase();

        private string RowName(int row) => Names.ConvertRowIndexToName(new HeaderNameRenderingConverterContext(worksheet), row);

        private bool refreshPending;

        // Changes made through the model are shown once the current burst of changes is over.
        private void OnCellPropertyChanged(object sender, CellPropertyChangedEventArgs e)
        {
            if (writing || refreshPending) return;
            refreshPending = true;
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                refreshPending = false;
                Refresh();
            }));
        }

        /// <summary>Rebuilds the shown table from the worksheet.</summary>
        public void Refresh()
        {
            var used = worksheet.UsedCellRange;
            var visible = Owner.VisibleSize;
            // Unlike the Telerik control, which scrolls over the whole sheet, this stub shows only
            // the used range plus 50 rows and 10 columns, capped by VisibleSize and never below
            // one; a used range ending at row index 9 gives min(VisibleSize.Height, 60) rows.
            int rows = Math.Max(1, Math.Min(visible.Height, used.ToIndex.RowIndex + 1 + 50));
            int columns = Math.Max(1, Math.Min(visible.Width, used.ToIndex.ColumnIndex + 1 + 10));

            table = new DataTable();
            for (int c = 0; c < columns; c++) table.Columns.Add("C" + c.ToString(CultureInfo.InvariantCulture), typeof(string));
            for (int r = 0; r < rows; r++)
            {
                var values = new object[columns];
                for (int c = 0; c < columns; c++) values[c] = worksheet.GetCellValue(r, c).RawValue;
                table.Rows.Add(values);
            }

            var style = worksheet.Workbook.Styles[SpreadsheetDefaultValues.DefaultStyleName];
            if (style?.Fill is PatternFill fill && fill.BackgroundColor != null) grid.Background = new SolidColorBrush(fill.BackgroundColor.LocalValue);
            if (style?.ForeColor != null) grid.Foreground = new SolidColorBrush(style.ForeColor.LocalValue);

            grid.Columns.Clear();
            for (int c = 0; c < columns; c++)
            {
                grid.Columns.Add(new DataGridTextColumn
                {
                    Header = Names.ConvertColumnIndexToName(new HeaderNameRenderingConverterContext(worksheet), c),
                    Binding = new System.Windows.Data.Binding(table.Columns[c].ColumnName),
                    Width = worksheet.GetColumnWidth(c).Value,
                });
            }
            // Only frozen columns are applied in this stub, because the DataGrid has no frozen
            // rows; the Telerik control freezes panes in both directions.
            grid.FrozenColumnCount = Math.Min(columns, worksheet.ViewState.FrozenColumnsCount);
            grid.ItemsSource = table.DefaultView;
        }

        private void OnBeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            var index = grid.ToCellIndex(new DataGridCellInfo(e.Row.Item, e.Column));
            if (index == null || !worksheet.IsCellEditable(index.RowIndex, index.ColumnIndex)) e.Cancel = true;
        }

        private void OnCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.EditAction != DataGridEditAction.Commit) return;
            var index = grid.ToCellIndex(new DataGridCellInfo(e.Row.Item, e.Column));
            if (index == null || !(e.EditingElement is TextBox box)) return;
            SetValue(index.RowIndex, index.ColumnIndex, box.Text);
        }

        private bool SetValue(int row, int column, string text)
        {
            if (!worksheet.IsCellEditable(row, column)) return false;
            var value = CellValueFactory.Create(text);
            var rule = worksheet.GetPropertyValue(CellPropertyDefinitions.DataValidationRuleProperty, row, column);
            if (rule != null && !rule.Evaluate(worksheet, row, column, value))
            {
                // Only a list rule supplies its own alert text in this stub, and any other failing
                // rule shows the fixed message below; Telerik shows the error alert of the rule's
                // context for every rule type.
                var context = (rule as Telerik.Windows.Documents.Spreadsheet.Model.DataValidation.ListDataValidationRule)?.Context;
                MessageBox.Show(context?.ErrorAlertContent ?? "The value is not allowed in this cell.", context?.ErrorAlertTitle ?? string.Empty,
                    MessageBoxButton.OK, MessageBoxImage.Stop);
                return false;
            }
            writing = true;
            try
            {
                worksheet.Cells[row, column].SetValue(value);
            }
            finally
            {
                writing = false;
            }
            return true;
        }

        private IEnumerable<CellIndex> SelectedCells() => Selection.SelectedRanges.Select(r => r.FromIndex);

        /// <summary>Copies the selection as tab separated text.</summary>
        internal void CopySelection()
        {
            var range = Selection.ActiveRange;
            var text = new StringBuilder();
            for (int r = range.FromIndex.RowIndex; r <= range.ToIndex.RowIndex; r++)
            {
                for (int c = range.FromIndex.ColumnIndex; c <= range.ToIndex.ColumnIndex; c++)
                {
                    if (c > range.FromIndex.ColumnIndex) text.Append('\t');
                    text.Append(worksheet.GetCellValue(r, c).RawValue);
                }
                text.Append("\r\n");
            }
            Clipboard.SetText(text.ToString());
        }

        internal void CutSelection()
        {
            CopySelection();
            foreach (var cell in SelectedCells().ToList()) SetValue(cell.RowIndex, cell.ColumnIndex, string.Empty);
            Refresh();
        }

        /// <summary>Pastes tab/line separated text from the clipboard at the top-left selected cell.</summary>
        internal void Paste()
        {
            if (!Clipboard.ContainsText()) return;
            var start = Selection.ActiveRange.FromIndex;
            var lines = Clipboard.GetText().Replace("\r\n", "\n").TrimEnd('\n').Split('\n');
            for (int r = 0; r < lines.Length; r++)
            {
                var fields = lines[r].Split('\t');
                for (int c = 0; c < fields.Length; c++) SetValue(start.RowIndex + r, start.ColumnIndex + c, fields[c]);
            }
            Refresh();
        }
    }
}
