using FileHelpers;
using System;

namespace DravoLio.Models.Persistent
{
    /// <summary>
    /// One line of a NONMEM table file (.fit): "TABLE NO. n", the column names, then the rows,
    /// each a run of values separated by blanks.
    /// </summary>
    [DelimitedRecord("\t")]
    public class FitResultObject
    {
        [FieldConverter(typeof(BlankSeparatedConverter))]
        public string[] Values;
    }

    /// <summary>
    /// Splits a line at runs of blanks.
    /// </summary>
    public class BlankSeparatedConverter : ConverterBase
    {
        public override object StringToField(string from)
        {
            return from.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public override string FieldToString(object fieldValue)
        {
            return string.Join(" ", (string[])fieldValue);
        }
    }
}
