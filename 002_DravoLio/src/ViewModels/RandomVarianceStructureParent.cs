/*
 * Links a JSON array of variance structures to the view models built over its entries.
 */
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;

namespace DravoLio.ViewModels
{
    public class RandomVarianceStructureParent
    {
        public JArray RandomArray { get; set; }
        public ObservableCollection<VarianceStructurePojo> RandomVarianceStructurePanes { get; set; }
    }
}
