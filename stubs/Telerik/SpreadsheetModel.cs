// Stands in here for Telerik UI for WPF (spreadsheet document model: an in-memory grid of cell values with range formatting); written for this code base, not the maker's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using Telerik.Windows.Documents.Spreadsheet.Model.DataValidation;
using Telerik.Windows.Documents.Spreadsheet.Model.Protection;
using Telerik.Windows.Documents.Spreadsheet.PropertySystem;

namespace Telerik.Windows.Documents.Spreadsheet.PropertySystem
{
    /// <summary>Identifies a cell property (value, fill, borders, ...).</summary>
    public interface IPropertyDefinition
    {
        string Name { get; }
        object DefaultValueObject { get; }
    }

    public sealed class PropertyDefinition<T> : IPropertyDefinition
    {
        public PropertyDefinition(string name, T defaultValue)
        {
            Name = name;
            DefaultValue = defaultValue;
        }

        public string Name { get; }
        public T DefaultValue { get; }
        public object DefaultValueObject => DefaultValue;
        public override string ToString() => Name;
    }

    /// <summary>The cell properties known to the model.</summary>
    public static class CellPropertyDefinitions
    {
        public static readonly PropertyDefinition<Telerik.Windows.Documents.Spreadsheet.Model.ICellValue> ValueProperty =
            new PropertyDefinition<Telerik.Windows.Documents.Spreadsheet.Model.ICellValue>("Value", Telerik.Windows.Documents.Spreadsheet.Model.EmptyCellValue.EmptyValue);
        public static readonly PropertyDefinition<Telerik.Windows.Documents.Spreadsheet.Model.IFill> FillProperty =
            new PropertyDefinition<Telerik.Windows.Documents.Spreadsheet.Model.IFill>("Fill", null);
        public static readonly PropertyDefinition<Telerik.Windows.Documents.Spreadsheet.Model.ThemableColor> ForeColorProperty =
            new PropertyDefinition<Telerik.Windows.Documents.Spreadsheet.Model.ThemableColor>("ForeColor", null);
        public static readonly PropertyDefinition<bool> IsBoldProperty = new PropertyDefinition<bool>("IsBold", false);
        public static readonly PropertyDefinition<bool> IsLockedProperty = new PropertyDefinition<bool>("IsLocked", true);
        public static readonly PropertyDefinition<Telerik.Windows.Documents.Spreadsheet.Model.CellBorders> BordersProperty =
            new PropertyDefinition<Telerik.Windows.Documents.Spreadsheet.Model.CellBorders>("Borders", null);
        public static readonly PropertyDefinition<IDataValidationRule> DataValidationRuleProperty =
            new PropertyDefinition<IDataValidationRule>("DataValidationRule", null);
    }
}

namespace Telerik.Windows.Documents.Spreadsheet.Model
{
    /// <summary>Limits and defaults of a worksheet.</summary>
    public static class SpreadsheetDefaultValues
    {
        public const int RowCount = 1048576;
        public const int ColumnCount = 16384;
        public const double DefaultColumnWidth = 65;
        public const string DefaultStyleName = "Normal";
    }

    // ---------------------------------------------------------------- indexes and ranges

    public sealed class CellIndex : IEquatable<CellIndex>
    {
        public CellIndex(int rowIndex, int columnIndex)
        {
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
        }

        public int RowIndex { get; }
        public int ColumnIndex { get; }

        public bool Equals(CellIndex other) => other != null && other.RowIndex == RowIndex && other.ColumnIndex == ColumnIndex;
        public override bool Equals(object obj) => Equals(obj as CellIndex);
        public override int GetHashCode() => RowIndex * 397 ^ ColumnIndex;
        public static bool operator ==(CellIndex a, CellIndex b) => ReferenceEquals(a, b) || (!(a is null) && a.Equals(b));
        public static bool operator !=(CellIndex a, CellIndex b) => !(a == b);
        public override string ToString() => NameConverter.ConvertColumnIndexToName(ColumnIndex) + (RowIndex + 1).ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>A rectangular block of cells (from/to are normalised so From is the top-left).</summary>
    public sealed class CellRange : IEquatable<CellRange>
    {
        public CellRange(CellIndex fromIndex, CellIndex toIndex)
            : this(fromIndex.RowIndex, fromIndex.ColumnIndex, toIndex.RowIndex, toIndex.ColumnIndex)
        {
        }

        public CellRange(int fromRowIndex, int fromColumnIndex, int toRowIndex, int toColumnIndex)
        {
            FromIndex = new CellIndex(Math.Min(fromRowIndex, toRowIndex), Math.Min(fromColumnIndex, toColumnIndex));
            ToIndex = new CellIndex(Math.Max(fromRowIndex, toRowIndex), Math.Max(fromColumnIndex, toColumnIndex));
        }

        public CellIndex FromIndex { get; }
        public CellIndex ToIndex { get; }
        public int RowCount => ToIndex.RowIndex - FromIndex.RowIndex + 1;
        public int ColumnCount => ToIndex.ColumnIndex - FromIndex.ColumnIndex + 1;
        public bool IsSingleCell => RowCount == 1 && ColumnCount == 1;

        public bool Contains(int rowIndex, int columnIndex) =>
            rowIndex >= FromIndex.RowIndex && rowIndex <= ToIndex.RowIndex &&
            columnIndex >= FromIndex.ColumnIndex && columnIndex <= ToIndex.ColumnIndex;

        public bool Contains(CellIndex index) => Contains(index.RowIndex, index.ColumnIndex);

        public CellRange GetFirstRow() => new CellRange(FromIndex.RowIndex, FromIndex.ColumnIndex, FromIndex.RowIndex, ToIndex.ColumnIndex);

        public CellRange Intersect(CellRange other)
        {
            int r1 = Math.Max(FromIndex.RowIndex, other.FromIndex.RowIndex), c1 = Math.Max(FromIndex.ColumnIndex, other.FromIndex.ColumnIndex);
            int r2 = Math.Min(ToIndex.RowIndex, other.ToIndex.RowIndex), c2 = Math.Min(ToIndex.ColumnIndex, other.ToIndex.ColumnIndex);
            return r1 > r2 || c1 > c2 ? null : new CellRange(r1, c1, r2, c2);
        }

        public bool Equals(CellRange other) => other != null && FromIndex.Equals(other.FromIndex) && ToIndex.Equals(other.ToIndex);
        public override bool Equals(object obj) => Equals(obj as CellRange);
        public override int GetHashCode() => FromIndex.GetHashCode() * 31 ^ ToIndex.GetHashCode();
        public override string ToString() => FromIndex + ":" + ToIndex;
    }

    /// <summary>A property value over a range; IsIndeterminate when the cells differ.</summary>
    public class RangePropertyValue<T>
    {
        public RangePropertyValue(bool isIndeterminate, T value)
        {
            IsIndeterminate = isIndeterminate;
            Value = value;
        }

        public bool IsIndeterminate { get; }
        public T Value { get; }
    }

    // ---------------------------------------------------------------- cell values

    public enum CellValueType { Empty, Boolean, Number, Text, Formula, Error, RichText }

    public interface ICellValue
    {
        /// <summary>The value as entered / read from the file.</summary>
        string RawValue { get; }
        CellValueType ValueType { get; }
    }

    public sealed class EmptyCellValue : ICellValue
    {
        public static readonly EmptyCellValue EmptyValue = new EmptyCellValue();
        private EmptyCellValue() { }
        public string RawValue => string.Empty;
        public CellValueType ValueType => CellValueType.Empty;
        public override string ToString() => string.Empty;
    }

    public sealed class TextCellValue : ICellValue
    {
        public TextCellValue(string value) { Value = value ?? string.Empty; }
        public string Value { get; }
        public string RawValue => Value;
        public CellValueType ValueType => CellValueType.Text;
        public override string ToString() => Value;
    }

    public sealed class NumberCellValue : ICellValue
    {
        private readonly string raw;
        public NumberCellValue(double value) : this(value, null) { }
        internal NumberCellValue(double value, string raw) { Value = value; this.raw = raw; }
        public double Value { get; }
        public string RawValue => raw ?? Value.ToString("R", CultureInfo.InvariantCulture);
        public CellValueType ValueType => CellValueType.Number;
        public override string ToString() => RawValue;
    }

    public sealed class BooleanCellValue : ICellValue
    {
        private readonly string raw;
        public BooleanCellValue(bool value) : this(value, null) { }
        internal BooleanCellValue(bool value, string raw) { Value = value; this.raw = raw; }
        public bool Value { get; }
        public string RawValue => raw ?? (Value ? "TRUE" : "FALSE");
        public CellValueType ValueType => CellValueType.Boolean;
        public override string ToString() => RawValue;
    }

    /// <summary>A formula kept as text (formulas are not evaluated here).</summary>
    public sealed class FormulaCellValue : ICellValue
    {
        public FormulaCellValue(string formula) { RawValue = formula; }
        public string RawValue { get; }
        public CellValueType ValueType => CellValueType.Formula;
        public override string ToString() => RawValue;
    }

    /// <summary>Makes cell values from text or CLR values.</summary>
    public static class CellValueFactory
    {
        /// <summary>
        /// Only invariant-culture numbers, TRUE/FALSE (any case) and text starting with "=" are
        /// recognised. Dates and percentages such as "10%" stay TextCellValue, whereas Telerik's
        /// factory turns them into numbers. A lone "=" also becomes text.
        /// </summary>
        public static ICellValue Create(string value)
        {
            if (string.IsNullOrEmpty(value)) return EmptyCellValue.EmptyValue;
            if (value.Length > 1 && value[0] == '=') return new FormulaCellValue(value);
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double number) && value.Trim().Length > 0)
                return new NumberCellValue(number, value);
            if (string.Equals(value, "TRUE", StringComparison.OrdinalIgnoreCase)) return new BooleanCellValue(true, value);
            if (string.Equals(value, "FALSE", StringComparison.OrdinalIgnoreCase)) return new BooleanCellValue(false, value);
            return new TextCellValue(value);
        }

        public static ICellValue Create(double value) => new NumberCellValue(value);

        public static ICellValue Create(bool value) => new BooleanCellValue(value);

        public static ICellValue Create(DateTime value) => new NumberCellValue(value.ToOADate());

        /// <summary>From a CLR object (as read from a file): numbers, booleans, dates, text.</summary>
        public static ICellValue CreateFromObject(object value)
        {
            switch (value)
            {
                case null: return EmptyCellValue.EmptyValue;
                case ICellValue cellValue: return cellValue;
                case bool b: return new BooleanCellValue(b);
                case DateTime d: return new NumberCellValue(d.ToOADate());
                case string s: return Create(s);
                case IConvertible c when IsNumeric(value): return new NumberCellValue(c.ToDouble(CultureInfo.InvariantCulture));
                default: return Create(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }

        private static bool IsNumeric(object value) =>
            value is double || value is float || value is decimal || value is int || value is long || value is short ||
            value is byte || value is uint || value is ulong || value is ushort || value is sbyte;
    }

    // ---------------------------------------------------------------- formatting values

    public sealed class ThemableColor
    {
        public ThemableColor(Color color) { LocalValue = color; }
        public Color LocalValue { get; }
        public override bool Equals(object obj) => obj is ThemableColor other && other.LocalValue == LocalValue;
        public override int GetHashCode() => LocalValue.GetHashCode();
    }

    public interface IFill
    {
    }

    public enum PatternType { None, Solid }

    public sealed class PatternFill : IFill
    {
        public PatternFill(PatternType patternType, ThemableColor patternColor, ThemableColor backgroundColor)
        {
            PatternType = patternType;
            PatternColor = patternColor;
            BackgroundColor = backgroundColor;
        }

        public PatternType PatternType { get; }
        public ThemableColor PatternColor { get; }
        public ThemableColor BackgroundColor { get; }

        public static IFill CreateSolidFill(ThemableColor color) => new PatternFill(PatternType.Solid, color, color);

        public static IFill CreateSolidFill(Color color) => CreateSolidFill(new ThemableColor(color));
    }

    public enum CellBorderStyle { None, Hair, Dotted, DashDotDot, DashDot, Dashed, Thin, MediumDashDotDot, SlantDashDot, MediumDashDot, MediumDashed, Medium, Thick, Double }

    public sealed class CellBorder
    {
        public CellBorder(CellBorderStyle style, ThemableColor color)
        {
            Style = style;
            Color = color;
        }

        public CellBorderStyle Style { get; }
        public ThemableColor Color { get; }
    }

    public sealed class CellBorders
    {
        public CellBorders() { }

        public CellBorders(CellBorder all)
            : this(all, all, all, all, all, all, null, null)
        {
        }

        public CellBorders(CellBorder left, CellBorder top, CellBorder right, CellBorder bottom,
            CellBorder insideHorizontal, CellBorder insideVertical, CellBorder diagonalUp, CellBorder diagonalDown)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
            InsideHorizontal = insideHorizontal;
            InsideVertical = insideVertical;
            DiagonalUp = diagonalUp;
            DiagonalDown = diagonalDown;
        }

        public CellBorder Left { get; set; }
        public CellBorder Top { get; set; }
        public CellBorder Right { get; set; }
        public CellBorder Bottom { get; set; }
        public CellBorder InsideHorizontal { get; set; }
        public CellBorder InsideVertical { get; set; }
        public CellBorder DiagonalUp { get; set; }
        public CellBorder DiagonalDown { get; set; }
    }

    public sealed class ColumnWidth
    {
        public ColumnWidth(double value, bool isCustom)
        {
            Value = value;
            IsCustom = isCustom;
        }

        public double Value { get; }
        public bool IsCustom { get; }
    }

    /// <summary>A named style; the default ("Normal") style is what a cell shows without own formatting.</summary>
    public class CellStyle
    {
        private int updateLevel;

        internal CellStyle(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public IFill Fill { get; set; }
        public ThemableColor ForeColor { get; set; }
        public CellBorder LeftBorder { get; set; }
        public CellBorder TopBorder { get; set; }
        public CellBorder RightBorder { get; set; }
        public CellBorder BottomBorder { get; set; }
        public bool IsBold { get; set; }
        public double FontSize { get; set; } = 11;
        public bool IsLocked { get; set; } = true;

        public void BeginUpdate() => updateLevel++;

        public void EndUpdate()
        {
            if (updateLevel > 0 && --updateLevel == 0) Changed?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler Changed;
    }

    public class CellStyleCollection : IEnumerable<CellStyle>
    {
        private readonly Dictionary<string, CellStyle> styles = new Dictionary<string, CellStyle>(StringComparer.OrdinalIgnoreCase);

        internal CellStyleCollection()
        {
            Add(SpreadsheetDefaultValues.DefaultStyleName);
        }

        public CellStyle this[string styleName] => styles.TryGetValue(styleName, out var style) ? style : null;

        public int Count => styles.Count;

        public CellStyle Add(string styleName)
        {
            if (!styles.TryGetValue(styleName, out var style)) styles[styleName] = style = new CellStyle(styleName);
            return style;
        }

        public bool Contains(string styleName) => styles.ContainsKey(styleName);

        public IEnumerator<CellStyle> GetEnumerator() => styles.Values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    // ---------------------------------------------------------------- workbook

    /// <summary>Undo/redo of cell value changes.</summary>
    public class WorkbookHistory
    {
        private readonly Stack<List<ValueChange>> undo = new Stack<List<ValueChange>>();
        private readonly Stack<List<ValueChange>> redo = new Stack<List<ValueChange>>();
        private List<ValueChange> group;
        internal bool IsReplaying { get; private set; }

        internal sealed class ValueChange
        {
            public Worksheet Sheet;
            public int Row;
            public int Column;
            public ICellValue OldValue;
            public ICellValue NewValue;
        }

        public bool IsEnabled { get; set; } = true;

        internal void BeginGroup() => group = new List<ValueChange>();

        internal void EndGroup()
        {
            if (group != null && group.Count > 0)
            {
                undo.Push(group);
                redo.Clear();
            }
            group = null;
        }

        internal void Record(Worksheet sheet, int row, int column, ICellValue oldValue, ICellValue newValue)
        {
            if (!IsEnabled || IsReplaying) return;
            var change = new ValueChange { Sheet = sheet, Row = row, Column = column, OldValue = oldValue, NewValue = newValue };
            if (group != null) group.Add(change);
            else
            {
                undo.Push(new List<ValueChange> { change });
                redo.Clear();
            }
        }

        public bool Undo() => Replay(undo, redo, c => c.OldValue);

        public bool Redo() => Replay(redo, undo, c => c.NewValue);

        private bool Replay(Stack<List<ValueChange>> from, Stack<List<ValueChange>> to, Func<ValueChange, ICellValue> pick)
        {
            if (from.Count == 0) return false;
            var changes = from.Pop();
            IsReplaying = true;
            try
            {
                foreach (var change in Enumerable.Reverse(changes))
                    change.Sheet.Cells[change.Row, change.Column].SetValue(pick(change));
            }
            finally
            {
                IsReplaying = false;
            }
            to.Push(changes);
            return true;
        }

        public void Clear()
        {
            undo.Clear();
            redo.Clear();
        }
    }

    public class Workbook
    {
        private Sheet activeSheet;

        public Workbook()
        {
            Worksheets = new WorksheetCollection(this);
            Sheets = new SheetCollection(Worksheets);
            Styles = new CellStyleCollection();
            History = new WorkbookHistory();
        }

        public WorksheetCollection Worksheets { get; }
        public SheetCollection Sheets { get; }
        public CellStyleCollection Styles { get; }
        public WorkbookHistory History { get; }
        public string Name { get; set; }

        public Sheet ActiveSheet
        {
            get { return activeSheet ?? (Worksheets.Count > 0 ? Worksheets[0] : null); }
            set
            {
                if (ReferenceEquals(activeSheet, value)) return;
                activeSheet = value;
                ActiveSheetChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public Worksheet ActiveWorksheet
        {
            get { return ActiveSheet as Worksheet; }
            set { ActiveSheet = value; }
        }

        public event EventHandler ActiveSheetChanged;

        public bool IsProtected { get; private set; }
        private string password;

        public void Protect(string password)
        {
            this.password = password;
            IsProtected = true;
        }

        public bool Unprotect(string password)
        {
            if (IsProtected && (this.password ?? string.Empty) != (password ?? string.Empty)) return false;
            IsProtected = false;
            return true;
        }
    }

    public abstract class Sheet
    {
        internal Sheet(Workbook workbook, string name)
        {
            Workbook = workbook;
            Name = name;
        }

        public Workbook Workbook { get; }
        public string Name { get; set; }
        public abstract bool IsProtected { get; }
    }

    public class SheetCollection : IEnumerable<Sheet>
    {
        private readonly WorksheetCollection worksheets;

        internal SheetCollection(WorksheetCollection worksheets)
        {
            this.worksheets = worksheets;
        }

        public Sheet this[int index] => worksheets[index];
        public Sheet this[string name] => worksheets[name];
        public int Count => worksheets.Count;
        public IEnumerator<Sheet> GetEnumerator() => worksheets.Cast<Sheet>().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class WorksheetCollection : IEnumerable<Worksheet>
    {
        private readonly List<Worksheet> items = new List<Worksheet>();
        private readonly Workbook workbook;

        internal WorksheetCollection(Workbook workbook)
        {
            this.workbook = workbook;
        }

        public Worksheet this[int index] => items[index];
        public Worksheet this[string name] => items.FirstOrDefault(w => string.Equals(w.Name, name, StringComparison.OrdinalIgnoreCase));
        public int Count => items.Count;

        public Worksheet Add()
        {
            int n = items.Count + 1;
            while (this["Sheet" + n] != null) n++;
            return Add("Sheet" + n);
        }

        public Worksheet Add(string name)
        {
            var sheet = new Worksheet(workbook, name);
            items.Add(sheet);
            return sheet;
        }

        public bool Remove(Worksheet worksheet)
        {
            bool removed = items.Remove(worksheet);
            if (removed && ReferenceEquals(workbook.ActiveSheet, worksheet)) workbook.ActiveSheet = items.FirstOrDefault();
            return removed;
        }

        public int IndexOf(Worksheet worksheet) => items.IndexOf(worksheet);
        public IEnumerator<Worksheet> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    // ---------------------------------------------------------------- worksheet

    public class Worksheet : Sheet
    {
        internal readonly Dictionary<long, ICellValue> values = new Dictionary<long, ICellValue>();
        internal readonly List<FormatEntry> formats = new List<FormatEntry>();
        internal readonly Dictionary<int, ColumnWidth> columnWidths = new Dictionary<int, ColumnWidth>();
        private CellRange usedRange;
        private string password;

        internal sealed class FormatEntry
        {
            public CellRange Range;
            public IPropertyDefinition Property;
            public object Value;
        }

        internal Worksheet(Workbook workbook, string name) : base(workbook, name)
        {
            Cells = new Cells(this);
            Columns = new Columns(this);
            Filter = new AutoFilter();
            ViewState = new WorksheetViewState();
        }

        public Cells Cells { get; }
        public Columns Columns { get; }
        public AutoFilter Filter { get; }
        public WorksheetViewState ViewState { get; }
        public HeaderNameRenderingConverterBase HeaderNameRenderingConverter { get; set; }

        internal static long Key(int row, int column) => (long)row * SpreadsheetDefaultValues.ColumnCount + column;
        internal static int RowOf(long key) => (int)(key / SpreadsheetDefaultValues.ColumnCount);
        internal static int ColumnOf(long key) => (int)(key % SpreadsheetDefaultValues.ColumnCount);

        /// <summary>Bounding range of the cells holding values (A1 when the sheet is empty).</summary>
        public CellRange UsedCellRange => usedRange ?? (usedRange = ComputeValueRange() ?? new CellRange(0, 0, 0, 0));

        private CellRange ComputeValueRange()
        {
            if (values.Count == 0) return null;
            int minRow = int.MaxValue, minCol = int.MaxValue, maxRow = 0, maxCol = 0;
            foreach (var key in values.Keys)
            {
                int r = RowOf(key), c = ColumnOf(key);
                if (r < minRow) minRow = r;
                if (r > maxRow) maxRow = r;
                if (c < minCol) minCol = c;
                if (c > maxCol) maxCol = c;
            }
            return new CellRange(minRow, minCol, maxRow, maxCol);
        }

        public CellRange GetUsedCellRange(IPropertyDefinition property) => GetUsedCellRange(new[] { property });

        /// <summary>Bounding range of the cells that have one of the given properties set.</summary>
        public CellRange GetUsedCellRange(IEnumerable<IPropertyDefinition> properties)
        {
            var list = properties?.ToList() ?? new List<IPropertyDefinition>();
            CellRange result = list.Contains(CellPropertyDefinitions.ValueProperty) ? ComputeValueRange() : null;
            foreach (var entry in formats.Where(f => list.Contains(f.Property)))
                result = result == null ? entry.Range : Union(result, entry.Range);
            return result ?? new CellRange(0, 0, 0, 0);
        }

        private static CellRange Union(CellRange a, CellRange b) => new CellRange(
            Math.Min(a.FromIndex.RowIndex, b.FromIndex.RowIndex), Math.Min(a.FromIndex.ColumnIndex, b.FromIndex.ColumnIndex),
            Math.Max(a.ToIndex.RowIndex, b.ToIndex.RowIndex), Math.Max(a.ToIndex.ColumnIndex, b.ToIndex.ColumnIndex));

        internal ICellValue GetCellValue(int row, int column) =>
            values.TryGetValue(Key(row, column), out var value) ? value : EmptyCellValue.EmptyValue;

        internal void SetCellValue(int row, int column, ICellValue value)
        {
            long key = Key(row, column);
            var old = GetCellValue(row, column);
            if (value == null || value.ValueType == CellValueType.Empty) values.Remove(key);
            else values[key] = value;
            usedRange = null;
            Workbook.History.Record(this, row, column, old, value ?? EmptyCellValue.EmptyValue);
        }

        internal void ClearValues(CellRange range)
        {
            foreach (var key in values.Keys.Where(k => range.Contains(RowOf(k), ColumnOf(k))).ToList())
                SetCellValue(RowOf(key), ColumnOf(key), EmptyCellValue.EmptyValue);
        }

        internal void AddFormat(CellRange range, IPropertyDefinition property, object value)
        {
            // A newer entry covering an older one completely replaces it.
            formats.RemoveAll(f => f.Property == property && range.Contains(f.Range.FromIndex) && range.Contains(f.Range.ToIndex));
            formats.Add(new FormatEntry { Range = range, Property = property, Value = value });
        }

        /// <summary>The value of a formatting property for one cell (the default when not set).</summary>
        public T GetPropertyValue<T>(PropertyDefinition<T> property, int row, int column)
        {
            for (int i = formats.Count - 1; i >= 0; i--)
            {
                var entry = formats[i];
                if (entry.Property == property && entry.Range.Contains(row, column)) return (T)entry.Value;
            }
            return property.DefaultValue;
        }

        internal ColumnWidth GetColumnWidth(int column) =>
            columnWidths.TryGetValue(column, out var width) ? width : new ColumnWidth(SpreadsheetDefaultValues.DefaultColumnWidth, false);

        internal void InvalidateUsedRange() => usedRange = null;

        // ---- protection ----

        public override bool IsProtected => ProtectionOptions != null;

        public WorksheetProtectionOptions ProtectionOptions { get; private set; }

        public void Protect(string password, WorksheetProtectionOptions options)
        {
            this.password = password;
            ProtectionOptions = options ?? WorksheetProtectionOptions.Default;
        }

        public bool Unprotect(string password)
        {
            if (!IsProtected) return true;
            if ((this.password ?? string.Empty) != (password ?? string.Empty)) return false;
            ProtectionOptions = null;
            return true;
        }

        /// <summary>Whether a cell may be edited by the user (not protected, or not locked).</summary>
        public bool IsCellEditable(int row, int column) =>
            !IsProtected || !GetPropertyValue(CellPropertyDefinitions.IsLockedProperty, row, column);
    }

    /// <summary>The cells of a worksheet; indexers give selections, CellPropertyChanged reports changes.</summary>
    public class Cells
    {
        internal Cells(Worksheet worksheet)
        {
            Worksheet = worksheet;
        }

        public Worksheet Worksheet { get; }

        public CellSelection this[int rowIndex, int columnIndex] => new CellSelection(Worksheet, new CellRange(rowIndex, columnIndex, rowIndex, columnIndex));
        public CellSelection this[CellIndex cellIndex] => new CellSelection(Worksheet, new CellRange(cellIndex, cellIndex));
        public CellSelection this[CellIndex fromIndex, CellIndex toIndex] => new CellSelection(Worksheet, new CellRange(fromIndex, toIndex));
        public CellSelection this[CellRange cellRange] => new CellSelection(Worksheet, cellRange);
        public CellSelection this[int fromRowIndex, int fromColumnIndex, int toRowIndex, int toColumnIndex] =>
            new CellSelection(Worksheet, new CellRange(fromRowIndex, fromColumnIndex, toRowIndex, toColumnIndex));

        public event EventHandler<CellPropertyChangedEventArgs> CellPropertyChanged;

        internal void OnCellPropertyChanged(IPropertyDefinition property, CellRange range)
        {
            CellPropertyChanged?.Invoke(this, new CellPropertyChangedEventArgs(property, range));
        }
    }

    public class CellPropertyChangedEventArgs : EventArgs
    {
        public CellPropertyChangedEventArgs(IPropertyDefinition property, CellRange cellRange)
        {
            Property = property;
            CellRange = cellRange;
        }

        public IPropertyDefinition Property { get; }
        public CellRange CellRange { get; }
    }

    /// <summary>A block of cells of a worksheet: read and change values and formatting.</summary>
    public class CellSelection
    {
        /// <summary>
        /// Holds exactly one range, and the private Range property reads only that one. Telerik's
        /// CellSelection can cover several ranges at once.
        /// </summary>
        internal CellSelection(Worksheet worksheet, CellRange range)
        {
            Worksheet = worksheet;
            CellRanges = new[] { range };
        }

        public Worksheet Worksheet { get; }
        public IEnumerable<CellRange> CellRanges { get; }
        private CellRange Range => CellRanges.First();

        private IEnumerable<CellIndex> CellsWithinUsedRange()
        {
            var part = Range.Intersect(Worksheet.UsedCellRange);
            if (part == null) yield break;
            for (int r = part.FromIndex.RowIndex; r <= part.ToIndex.RowIndex; r++)
                for (int c = part.FromIndex.ColumnIndex; c <= part.ToIndex.ColumnIndex; c++)
                    yield return new CellIndex(r, c);
        }

        public RangePropertyValue<ICellValue> GetValue()
        {
            var range = Range;
            if (range.IsSingleCell)
                return new RangePropertyValue<ICellValue>(false, Worksheet.GetCellValue(range.FromIndex.RowIndex, range.FromIndex.ColumnIndex));
            var used = Worksheet.UsedCellRange;
            bool reachesOutside = range.Intersect(used) == null || !(used.Contains(range.FromIndex) && used.Contains(range.ToIndex));
            var distinct = CellsWithinUsedRange().Select(i => Worksheet.GetCellValue(i.RowIndex, i.ColumnIndex)).ToList();
            if (reachesOutside) distinct.Add(EmptyCellValue.EmptyValue);
            var first = distinct.FirstOrDefault() ?? EmptyCellValue.EmptyValue;
            bool same = distinct.All(v => v.ValueType == first.ValueType && v.RawValue == first.RawValue);
            return new RangePropertyValue<ICellValue>(!same, first);
        }

        public void SetValue(ICellValue value)
        {
            var range = Range;
            Worksheet.Workbook.History.BeginGroup();
            try
            {
                if (value == null || value.ValueType == CellValueType.Empty) Worksheet.ClearValues(range);
                else
                    for (int r = range.FromIndex.RowIndex; r <= range.ToIndex.RowIndex; r++)
                        for (int c = range.FromIndex.ColumnIndex; c <= range.ToIndex.ColumnIndex; c++)
                            Worksheet.SetCellValue(r, c, value);
            }
            finally
            {
                Worksheet.Workbook.History.EndGroup();
            }
            Worksheet.Cells.OnCellPropertyChanged(CellPropertyDefinitions.ValueProperty, range);
        }

        public void SetValue(string value) => SetValue(CellValueFactory.Create(value));
        public void SetValue(double value) => SetValue(CellValueFactory.Create(value));
        public void SetValue(bool value) => SetValue(CellValueFactory.Create(value));
        public void SetValue(DateTime value) => SetValue(CellValueFactory.Create(value));
        public void ClearValue() => SetValue(EmptyCellValue.EmptyValue);

        /// <summary>
        /// Formatting changes do not pass through Workbook.History here, so Undo and Redo restore
        /// only cell values. Telerik's history also undoes formatting changes.
        /// </summary>
        private void SetFormat(IPropertyDefinition property, object value)
        {
            Worksheet.AddFormat(Range, property, value);
            Worksheet.Cells.OnCellPropertyChanged(property, Range);
        }

        public void SetFill(IFill fill) => SetFormat(CellPropertyDefinitions.FillProperty, fill);
        public void SetForeColor(ThemableColor color) => SetFormat(CellPropertyDefinitions.ForeColorProperty, color);
        public void SetIsBold(bool isBold) => SetFormat(CellPropertyDefinitions.IsBoldProperty, isBold);
        public void SetIsLocked(bool isLocked) => SetFormat(CellPropertyDefinitions.IsLockedProperty, isLocked);
        public void SetBorders(CellBorders borders) => SetFormat(CellPropertyDefinitions.BordersProperty, borders);
        public void SetDataValidationRule(IDataValidationRule rule) => SetFormat(CellPropertyDefinitions.DataValidationRuleProperty, rule);

    }

    // ---------------------------------------------------------------- rows and columns

    /// <summary>Whole columns from..to (empty when to &lt; from).</summary>
    public class ColumnSelection
    {
        internal ColumnSelection(Worksheet worksheet, int fromIndex, int toIndex)
        {
            Worksheet = worksheet;
            FromIndex = fromIndex;
            ToIndex = toIndex;
        }

        public Worksheet Worksheet { get; }
        internal int FromIndex { get; }
        internal int ToIndex { get; }
        private bool IsEmpty => ToIndex < FromIndex || ToIndex < 0;
        private CellRange Range => new CellRange(0, Math.Max(0, FromIndex), SpreadsheetDefaultValues.RowCount - 1, ToIndex);
        private CellSelection Cells => Worksheet.Cells[Range];

        public RangePropertyValue<ColumnWidth> GetWidth()
        {
            if (IsEmpty) return new RangePropertyValue<ColumnWidth>(false, Worksheet.GetColumnWidth(0));
            var first = Worksheet.GetColumnWidth(FromIndex);
            bool same = Enumerable.Range(FromIndex, ToIndex - FromIndex + 1).All(c => Worksheet.GetColumnWidth(c).Value == first.Value);
            return new RangePropertyValue<ColumnWidth>(!same, first);
        }

        public void SetWidth(ColumnWidth width)
        {
            if (IsEmpty) return;
            for (int c = FromIndex; c <= ToIndex; c++) Worksheet.columnWidths[c] = width;
        }

        /// <summary>Sets the width from the longest text in the column (about 7 px a character).</summary>
        public void AutoFitWidth()
        {
            if (IsEmpty) return;
            for (int c = FromIndex; c <= ToIndex; c++)
            {
                // Width comes from the length of each stored raw value, counting a formula's text
                // as written. For example, 20 characters give 20*7+10 = 150, and anything under 8
                // characters stays at 65. Telerik measures the text as displayed, using the cell's
                // font.
                int longest = Worksheet.values.Where(kv => Worksheet.ColumnOf(kv.Key) == c).Select(kv => kv.Value.RawValue.Length).DefaultIfEmpty(0).Max();
                Worksheet.columnWidths[c] = new ColumnWidth(Math.Max(SpreadsheetDefaultValues.DefaultColumnWidth, longest * 7 + 10), true);
            }
        }

        public void SetBorders(CellBorders borders) { if (!IsEmpty) Cells.SetBorders(borders); }
        public void SetIsLocked(bool isLocked) { if (!IsEmpty) Cells.SetIsLocked(isLocked); }
        public void SetFill(IFill fill) { if (!IsEmpty) Cells.SetFill(fill); }
        public void SetIsBold(bool isBold) { if (!IsEmpty) Cells.SetIsBold(isBold); }
        public void SetForeColor(ThemableColor color) { if (!IsEmpty) Cells.SetForeColor(color); }
        public void ClearValue() { if (!IsEmpty) Cells.ClearValue(); }
    }

    public class Columns
    {
        private readonly Worksheet worksheet;

        internal Columns(Worksheet worksheet)
        {
            this.worksheet = worksheet;
        }

        public int Count => SpreadsheetDefaultValues.ColumnCount;
        public ColumnSelection this[int index] => new ColumnSelection(worksheet, index, index);
        public ColumnSelection this[int fromIndex, int toIndex] => new ColumnSelection(worksheet, fromIndex, toIndex);
        public ColumnSelection this[CellRange range] => new ColumnSelection(worksheet, range.FromIndex.ColumnIndex, range.ToIndex.ColumnIndex);
    }

    // ---------------------------------------------------------------- filter, view state, header names

    public class AutoFilter
    {
        public CellRange FilterRange { get; set; }
    }

    public class WorksheetViewState
    {
        public int FrozenRowsCount { get; private set; }
        public int FrozenColumnsCount { get; private set; }
        public CellIndex TopLeftCellIndex { get; set; } = new CellIndex(0, 0);

        public void FreezePanes(int frozenRowsCount, int frozenColumnsCount)
        {
            FrozenRowsCount = Math.Max(0, frozenRowsCount);
            FrozenColumnsCount = Math.Max(0, frozenColumnsCount);
        }

        public void FreezePanes(CellIndex topLeftCellIndex, int frozenRowsCount, int frozenColumnsCount)
        {
            TopLeftCellIndex = topLeftCellIndex;
            FreezePanes(frozenRowsCount, frozenColumnsCount);
        }

    }

    public class HeaderNameRenderingConverterContext
    {
        public HeaderNameRenderingConverterContext(Worksheet worksheet)
        {
            Worksheet = worksheet;
        }

        public Worksheet Worksheet { get; }
    }

    /// <summary>Names shown in the row and column headers (1, 2, ... and A, B, ... by default).</summary>
    public class HeaderNameRenderingConverterBase
    {
        public string ConvertRowIndexToName(HeaderNameRenderingConverterContext context, int rowIndex) =>
            ConvertRowIndexToNameOverride(context, rowIndex);

        public string ConvertColumnIndexToName(HeaderNameRenderingConverterContext context, int columnIndex) =>
            ConvertColumnIndexToNameOverride(context, columnIndex);

        protected virtual string ConvertRowIndexToNameOverride(HeaderNameRenderingConverterContext context, int rowIndex) =>
            (rowIndex + 1).ToString(CultureInfo.InvariantCulture);

        protected virtual string ConvertColumnIndexToNameOverride(HeaderNameRenderingConverterContext context, int columnIndex) =>
            NameConverter.ConvertColumnIndexToName(columnIndex);
    }

    public static class NameConverter
    {
        public static string ConvertColumnIndexToName(int columnIndex)
        {
            if (columnIndex < 0) return string.Empty;
            string name = string.Empty;
            int n = columnIndex + 1;
            while (n > 0)
            {
                int rem = (n - 1) % 26;
                name = (char)('A' + rem) + name;
                n = (n - 1) / 26;
            }
            return name;
        }
    }
}

namespace Telerik.Windows.Documents.Spreadsheet.Model.Protection
{
    /// <summary>What the user may still do on a protected worksheet.</summary>
    public class WorksheetProtectionOptions
    {
        public static readonly WorksheetProtectionOptions Default = new WorksheetProtectionOptions();

        public WorksheetProtectionOptions(bool allowDeleteRows = false, bool allowInsertRows = false,
            bool allowDeleteColumns = false, bool allowInsertColumns = false, bool allowFormatCells = false,
            bool allowFormatColumns = false, bool allowFormatRows = false, bool allowFiltering = false, bool allowSorting = false)
        {
            AllowDeleteRows = allowDeleteRows;
            AllowInsertRows = allowInsertRows;
            AllowDeleteColumns = allowDeleteColumns;
            AllowInsertColumns = allowInsertColumns;
            AllowFormatCells = allowFormatCells;
            AllowFormatColumns = allowFormatColumns;
            AllowFormatRows = allowFormatRows;
            AllowFiltering = allowFiltering;
            AllowSorting = allowSorting;
        }

        public bool AllowDeleteRows { get; }
        public bool AllowInsertRows { get; }
        public bool AllowDeleteColumns { get; }
        public bool AllowInsertColumns { get; }
        public bool AllowFormatCells { get; }
        public bool AllowFormatColumns { get; }
        public bool AllowFormatRows { get; }
        public bool AllowFiltering { get; }
        public bool AllowSorting { get; }
    }
}

namespace Telerik.Windows.Documents.Spreadsheet.Model.DataValidation
{
    using Telerik.Windows.Documents.Spreadsheet.Model;

    public enum ErrorStyle { Stop, Warning, Information }

    public interface IDataValidationRule
    {
        /// <summary>True when the value is allowed in the cell.</summary>
        bool Evaluate(Worksheet worksheet, int rowIndex, int columnIndex, ICellValue cellValue);
    }

    public class DataValidationRuleContext
    {
        public DataValidationRuleContext(Worksheet worksheet, CellIndex cellIndex)
        {
            Worksheet = worksheet;
            CellIndex = cellIndex;
        }

        public Worksheet Worksheet { get; }
        public CellIndex CellIndex { get; }
        public bool IgnoreBlank { get; set; } = true;
        public ErrorStyle ErrorStyle { get; set; }
        public string ErrorAlertTitle { get; set; }
        public string ErrorAlertContent { get; set; }
    }

    public class ListDataValidationRuleContext : DataValidationRuleContext
    {
        public ListDataValidationRuleContext(Worksheet worksheet, CellIndex cellIndex) : base(worksheet, cellIndex)
        {
        }

        public bool InCellDropdown { get; set; }

        /// <summary>Comma separated list of allowed values.</summary>
        public string Argument1 { get; set; }
    }

    /// <summary>Allows only the values listed in the context's Argument1.</summary>
    public class ListDataValidationRule : IDataValidationRule
    {
        public ListDataValidationRule(ListDataValidationRuleContext context)
        {
            Context = context ?? throw new ArgumentNullException(nameof(context));
        }

        public ListDataValidationRuleContext Context { get; }

        public IEnumerable<string> Items =>
            (Context.Argument1 ?? string.Empty).Split(',').Select(s => s.Trim()).Where(s => s.Length > 0);

        public bool Evaluate(Worksheet worksheet, int rowIndex, int columnIndex, ICellValue cellValue)
        {
            if (cellValue == null || cellValue.ValueType == CellValueType.Empty) return Context.IgnoreBlank;
            // Argument1 is always treated as a comma-separated list. A cell range reference would
            // be compared as a literal string, whereas Telerik can take the allowed values from a
            // range.
            return Items.Contains(cellValue.RawValue.Trim());
        }
    }
}
