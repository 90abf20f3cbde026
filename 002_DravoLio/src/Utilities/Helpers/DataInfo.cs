/*
 * Mutable value type grouping a name, data type and unit; copied on assignment.
 */
namespace DravoLio.Utilities.Helpers
{
    public struct DataInfo
    {
        public string Name;
        public string Dtype;
        public string Unit;
    }
}
