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

        /// <summary>
        /// The line split at runs of blanks.
        /// </summary>
        public string[] Values
        {
            get { return Line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries); }
        }
    }
}
