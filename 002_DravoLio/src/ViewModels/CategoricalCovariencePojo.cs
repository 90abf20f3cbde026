using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;

namespace DravoLio.ViewModels
{
    /*
     * Name 分类变量的数据列名
     * Params 该列的水平，按用户排定的顺序
     */
    /// <summary>
    /// One categorical column of the BE data and the order of its levels. The order is kept in
    /// the workflow JSON under dict_data.class.levels, keyed by the column name.
    /// </summary>
    public class CategoricalCovariencePojo
    {
        private JObject _classLevels;

        public string Name { get; private set; }

        public ObservableCollection<string> Params { get; private set; }

        /// <summary>
        /// Writes the levels into classLevels at once, so a new column is in the JSON as soon as it
        /// is shown.
        /// </summary>
        public CategoricalCovariencePojo(string name, string[] levels, JObject classLevels)
        {
            this.Name = name;
            this.Params = new ObservableCollection<string>(levels);
            this._classLevels = classLevels;
            this._classLevels[name] = new JArray(levels);
        }

        /// <summary>
        /// Called after the levels were dragged into a new order; the list already shows that
        /// order, so only the JSON is rewritten.
        /// </summary>
        public void ChangerParamsOrder(string[] levels)
        {
            this._classLevels[this.Name] = new JArray(levels);
        }
    }
}
