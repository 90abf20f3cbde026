using FileHelpers;

namespace DravoLio.Models.Persistent
{
    /// <summary>
    /// One line of a comma-separated PsN result file, header or row.
    /// </summary>
    [DelimitedRecord(",")]
    public class CsvResultObject
    {
        [FieldQuoted(QuoteMode.OptionalForRead)]
        public string[] Value;
    }
}
