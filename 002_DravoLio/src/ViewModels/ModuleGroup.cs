using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DravoLio.ViewModels
{
    /// <summary>
    /// Entry of the module catalogue (ModuleList.xml): a type heading holding Algorithms, or,
    /// when it has no algorithms, a selectable algorithm itself with Key, ModuleKey, descriptions
    /// and map lists.
    /// </summary>
    public class ModuleGroup
    {
        public string Name { get; set; }

        public string Key { get; set; }

        public string ModuleKey { get; set; }

        /// <summary>
        /// Description name to value, e.g. "TitleText", "DescriptionText", "FormulaText".
        /// </summary>
        public Dictionary<string, string> DescriptionDic { get; set; }

        public ObservableCollection<Algorithm> Algorithms { get; } = new ObservableCollection<Algorithm>();

        /// <summary>
        /// Map-list name (the child element of map-list, e.g. "data", "dose") to its parameters.
        /// </summary>
        public Dictionary<string, ObservableCollection<ModuleMapParam>> ModuleMapDic { get; set; } = new Dictionary<string, ObservableCollection<ModuleMapParam>>();

        /// <summary>
        /// Map lists of the legacy module wizard (data-map-list, dose-map-list, initial-map-list).
        /// </summary>
        public ObservableCollection<ModuleMapParam> ModuleDataMapDic { get; set; }

        public ObservableCollection<ModuleMapParam> ModuleDoseMapDic { get; set; }

        public ObservableCollection<ModuleMapParam> ModuleInitialMapDic { get; set; }
    }
}
