/*
 * Pairs a DataTable of rows with the header, path and Uuid strings that go with it.
 */
using System.Data;

namespace DravoLio.Views.Pojo
{
    public class VirtualDataPojo
    {
        public string Header { get; set; }
        public string Path { get; set; }
        public string Uuid { get; set; }
        public DataTable RowData { get; set; }
    }
}
