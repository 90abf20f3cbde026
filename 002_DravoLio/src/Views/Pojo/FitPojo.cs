/*
 * Table data model: ColNames holds the column names and stays null until set, while RowDatas
 * starts as an empty observable collection with one string array per row.
 */
using System.Collections.ObjectModel;

namespace DravoLio.Views.Pojo
{
    public class FitPojo
    {
        public FitPojo()
        {
            RowDatas = new ObservableCollection<string[]>();
        }
        /// <summary>
        /// Column names
        /// </summary>
        public string[] ColNames { get; set; }
        /// <summary>
        /// Row datas
        /// </summary>
        public ObservableCollection<string[]> RowDatas { get; set; }
    }
}
