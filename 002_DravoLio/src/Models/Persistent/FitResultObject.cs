using FileHelpers;
using System;

namespace DravoLio.Models.Persistent
{
    /// <summary>
    /// One line of a NONMEM table file (.fit): "TABLE NO. n", the column names, then the rows,
    /// each a run of values separated by blanks. The whole line is read as one field.
    /// </summary>
    [DelimitedRecord("\t")]
    public class FitResultObject
    {
        public string Line;

        [FieldHidden]
        private string[] _values;

        /// <summary>
        /// The line split at runs of blanks, split once on first use.
        /// </summary>
        public string[] Values
        {
            get { return _values ?? (_values = Line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)); }
        }
    }
}
