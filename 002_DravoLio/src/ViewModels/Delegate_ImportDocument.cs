/*
 * Delegate types for the import document: notices carrying a DataView, stratify variable passing,
 * and name/type/unit updates.
 */
using System.Data;

namespace DravoLio.ViewModels
{
    public delegate void ChangeOptionkeys();

    public delegate void DataViewChangedAfter(DataView dataTable);

    public delegate void DataViewChangedBefore(DataView dataTable);

    public delegate void SetStratifyVariablesDelegate(string[] stratifyVariables);

    /// <summary>
    /// It has the same signature as UpdateUnitDelegate, so one method can back either.
    /// </summary>
    public delegate bool UpdateDataTypeDelegate(string name, string dataType, string unit);

    public delegate bool UpdateUnitDelegate(string name, string dataType, string unit);
}
