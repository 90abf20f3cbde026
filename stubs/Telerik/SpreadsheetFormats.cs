// Stands in here for Telerik UI for WPF (spreadsheet import/export: CSV, tab-separated text, XLSX through EPPlus); written for this code base, not the maker's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Telerik.Windows.Documents.Spreadsheet.Model;

namespace Telerik.Windows.Documents.Spreadsheet.FormatProviders
{
    public interface IWorkbookFormatProvider
    {
        string Name { get; }
        string FilesDescription { get; }
        IEnumerable<string> SupportedExtensions { get; }
        bool CanImport { get; }
        bool CanExport { get; }
        Workbook Import(Stream input);
        void Export(Workbook workbook, Stream output);
    }

    public abstract class WorkbookFormatProviderBase : IWorkbookFormatProvider
    {
        public abstract string Name { get; }
        public abstract string FilesDescription { get; }
        public abstract IEnumerable<string> SupportedExtensions { get; }
        public virtual bool CanImport => true;
        public virtual bool CanExport => true;

        public Workbook Import(Stream input)
        {
            if (input == null) throw new ArgumentNullException(nameof(input));
            var workbook = ImportOverride(input);
            if (workbook.Worksheets.Count == 0) workbook.Worksheets.Add();
            // This stub always makes the first worksheet active after import, which replaces the
            // active tab that the XLSX import chose; Telerik's XLSX import keeps the sheet the
            // file marks as active.
            workbook.ActiveSheet = workbook.Worksheets[0];
            workbook.History.Clear();
            return workbook;
        }

        public void Export(Workbook workbook, Stream output)
        {
            if (workbook == null) throw new ArgumentNullException(nameof(workbook));
            if (output == null) throw new ArgumentNullException(nameof(output));
            ExportOverride(workbook, output);
        }

        protected abstract Workbook ImportOverride(Stream input);
        protected abstract void ExportOverride(Workbook workbook, Stream output);
    }

    /// <summary>Registry of the providers known to the application.</summary>
    public static class WorkbookFormatProvidersManager
    {
        private static readonly List<IWorkbookFormatProvider> providers = new List<IWorkbookFormatProvider>();

        public static IEnumerable<IWorkbookFormatProvider> FormatProviders => providers.ToList();

        public static void RegisterFormatProvider(IWorkbookFormatProvider provider)
        {
            providers.RemoveAll(p => p.Name == provider.Name);
            providers.Add(provider);
        }

        public static void UnregisterFormatProvider(IWorkbookFormatProvider provider)
        {
            providers.Remove(provider);
        }

        public static IWorkbookFormatProvider GetProviderByName(string providerName) =>
            providers.FirstOrDefault(p => string.Equals(p.Name, providerName, StringComparison.Ordinal));    }
}

namespace Telerik.Windows.Documents.Spreadsheet.FormatProviders.TextBased
{
    /// <summary>Delimited text: one row a line, fields split by Delimiter, Quote around fields holding specials.</summary>
    public abstract class DelimitedTextFormatProviderBase : WorkbookFormatProviderBase
    {
        protected abstract char Delimiter { get; }
        protected abstract char Quote { get; }
        protected abstract Encoding Encoding { get; }

        protected override Workbook ImportOverride(Stream input)
        {
            var workbook = new Workbook();
            var sheet = workbook.Worksheets.Add();
            bool history = workbook.History.IsEnabled;
            workbook.History.IsEnabled = false;
            using (var reader = new StreamReader(input, Encoding ?? new UTF8Encoding(false), true, 4096, true))
            {
                int row = 0;
                foreach (var fields in ReadRecords(reader))
                {
                    for (int column = 0; column < fields.Count; column++)
                    {
                        var value = CellValueFactory.Create(fields[column]);
                        if (value.ValueType != CellValueType.Empty) sheet.Cells[row, column].SetValue(value);
                    }
                    row++;
                }
            }
            workbook.History.IsEnabled = history;
            return workbook;
        }

        private IEnumerable<List<string>> ReadRecords(TextReader reader)
        {
            var fields = new List<string>();
            var field = new StringBuilder();
            bool inQuotes = false, fieldStarted = false, any = false;
            int ch;
            while ((ch = reader.Read()) != -1)
            {
                char c = (char)ch;
                any = true;
                if (inQuotes)
                {
                    if (c == Quote)
                    {
                        if (reader.Peek() == Quote) { reader.Read(); field.Append(Quote); }
                        else inQuotes = false;
                    }
                    else field.Append(c);
                    continue;
                }
                if (c == Quote && !fieldStarted) { inQuotes = true; fieldStarted = true; }
                else if (c == Delimiter) { fields.Add(field.ToString()); field.Clear(); fieldStarted = false; }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && reader.Peek() == '\n') reader.Read();
                    fields.Add(field.ToString());
                    yield return fields;
                    fields = new List<string>();
                    field.Clear();
                    fieldStarted = false;
                    any = false;
                }
                else { field.Append(c); fieldStarted = true; }
            }
            if (any)
            {
                fields.Add(field.ToString());
                yield return fields;
            }
        }

        protected override void ExportOverride(Workbook workbook, Stream output)
        {
            var sheet = workbook.ActiveWorksheet ?? workbook.Worksheets.FirstOrDefault();
            var writer = new StreamWriter(output, Encoding ?? new UTF8Encoding(false), 4096, true);
            if (sheet != null && sheet.values.Count > 0)
            {
                var used = sheet.UsedCellRange;
                // Rows and columns are written from A1 so the file keeps the sheet's layout.
                for (int r = 0; r <= used.ToIndex.RowIndex; r++)
                {
                    var line = new StringBuilder();
                    for (int c = 0; c <= used.ToIndex.ColumnIndex; c++)
                    {
                        if (c > 0) line.Append(Delimiter);
                        line.Append(Escape(sheet.GetCellValue(r, c).RawValue));
                    }
                    writer.Write(line.ToString());
                    writer.Write("\r\n");
                }
            }
            writer.Flush();
        }

        private string Escape(string value)
        {
            if (string.IsNullOrEmpty(value)) return string.Empty;
            if (value.IndexOf(Delimiter) < 0 && value.IndexOf(Quote) < 0 && value.IndexOf('\n') < 0 && value.IndexOf('\r') < 0)
                return value;
            return Quote + value.Replace(Quote.ToString(), new string(Quote, 2)) + Quote;
        }
    }
}

namespace Telerik.Windows.Documents.Spreadsheet.FormatProviders.TextBased.Csv
{
    public class CsvSettings
    {
        public char Delimiter { get; set; } = ',';
        public char Quote { get; set; } = '"';
        public Encoding Encoding { get; set; } = new UTF8Encoding(false);
    }

    /// <summary>Comma separated values (first worksheet on import, active worksheet on export).</summary>
    public class CsvFormatProvider : DelimitedTextFormatProviderBase
    {
        public CsvSettings Settings { get; set; } = new CsvSettings();
        public override string Name => "CsvFormatProvider";
        public override string FilesDescription => "CSV (Comma delimited)";
        public override IEnumerable<string> SupportedExtensions => new[] { ".csv" };
        protected override char Delimiter => Settings.Delimiter;
        protected override char Quote => Settings.Quote;
        protected override Encoding Encoding => Settings.Encoding;
    }
}

namespace Telerik.Windows.Documents.Spreadsheet.FormatProviders.TextBased.Txt
{
    /// <summary>Tab separated text.</summary>
    public class TxtFormatProvider : DelimitedTextFormatProviderBase
    {
        public Encoding TextEncoding { get; set; } = new UTF8Encoding(false);
        public override string Name => "TxtFormatProvider";
        public override string FilesDescription => "Text (Tab delimited)";
        public override IEnumerable<string> SupportedExtensions => new[] { ".txt" };
        protected override char Delimiter => '\t';
        protected override char Quote => '"';
        protected override Encoding Encoding => TextEncoding;
    }
}

namespace Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx
{
    using OfficeOpenXml;

    /// <summary>Excel workbooks, read and written with EPPlus: every worksheet's cell values and column widths.</summary>
    public class XlsxFormatProvider : WorkbookFormatProviderBase
    {
        // EPPlus widths are in characters; the model uses pixels (about 7 a character plus padding).
        private const double PixelsPerCharacter = 7.0;

        public override string Name => "XlsxFormatProvider";
        public override string FilesDescription => "Excel Workbook";
        public override IEnumerable<string> SupportedExtensions => new[] { ".xlsx" };

        /// <summary>
        /// Styles, row heights, merged cells and the file's protection options are dropped by this
        /// stub, unlike Telerik's XlsxFormatProvider, which reads them into the model.
        /// </summary>
        protected override Workbook ImportOverride(Stream input)
        {
            var workbook = new Workbook();
            workbook.History.IsEnabled = false;
            using (var package = new ExcelPackage(input))
            {
                foreach (var source in package.Workbook.Worksheets)
                {
                    var sheet = workbook.Worksheets.Add(source.Name);
                    if (source.Dimension != null)
                    {
                        var start = source.Dimension.Start;
                        var end = source.Dimension.End;
                        for (int r = start.Row; r <= end.Row; r++)
                        {
                            for (int c = start.Column; c <= end.Column; c++)
                            {
                                var cell = source.Cells[r, c];
                                object value = cell.Value;
                                if ((value == null || value is string text && text.Length == 0) && string.IsNullOrEmpty(cell.Formula)) continue;
                                ICellValue cellValue = value != null
                                    ? CellValueFactory.CreateFromObject(value is string s ? (object)new TextCellValue(s) : value)
                                    : new FormulaCellValue("=" + cell.Formula);
                                sheet.Cells[r - 1, c - 1].SetValue(cellValue);
                            }
                        }
                        for (int c = start.Column; c <= end.Column; c++)
                        {
                            var column = source.Column(c);
                            if (column.Width > 0)
                                sheet.Columns[c - 1].SetWidth(new ColumnWidth(column.Width * PixelsPerCharacter + 5, column.Width != source.DefaultColWidth));
                        }
                    }
                    if (source.Protection != null && source.Protection.IsProtected)
                        sheet.Protect(string.Empty, Model.Protection.WorksheetProtectionOptions.Default);
                }
                int active = package.Workbook.View?.ActiveTab ?? 0;
                if (workbook.Worksheets.Count > 0)
                    workbook.ActiveSheet = workbook.Worksheets[Math.Max(0, Math.Min(active, workbook.Worksheets.Count - 1))];
            }
            workbook.History.IsEnabled = true;
            return workbook;
        }

        protected override void ExportOverride(Workbook workbook, Stream output)
        {
            using (var package = new ExcelPackage())
            {
                foreach (var sheet in workbook.Worksheets)
                {
                    var target = package.Workbook.Worksheets.Add(string.IsNullOrEmpty(sheet.Name) ? "Sheet" + (package.Workbook.Worksheets.Count + 1) : sheet.Name);
                    foreach (var kv in sheet.values)
                    {
                        var cell = target.Cells[Worksheet.RowOf(kv.Key) + 1, Worksheet.ColumnOf(kv.Key) + 1];
                        switch (kv.Value)
                        {
                            case NumberCellValue number: cell.Value = number.Value; break;
                            case BooleanCellValue boolean: cell.Value = boolean.Value; break;
                            case FormulaCellValue formula: cell.Formula = formula.RawValue.TrimStart('='); break;
                            default: cell.Value = kv.Value.RawValue; break;
                        }
                    }
                    foreach (var width in sheet.columnWidths)
                        target.Column(width.Key + 1).Width = Math.Max(0, (width.Value.Value - 5) / PixelsPerCharacter);
                    if (sheet.IsProtected) target.Protection.IsProtected = true;
                }
                if (package.Workbook.Worksheets.Count == 0) package.Workbook.Worksheets.Add("Sheet1");
                package.SaveAs(output);
            }
        }
    }
}
