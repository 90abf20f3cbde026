/*
 * Picks a tree node template by item type: DatasetPojo items get DatasetTemplate and ExtDataPojo
 * items get ExtdataTemplate, both supplied through properties.
 */
using DravoLio.Views.Pojo.ProjectExplorer;
using System.Windows;
using System.Windows.Controls;

namespace DravoLio.Views.Templates
{
    public class DataChildDataTemplateSelector : DataTemplateSelector
    {
        private HierarchicalDataTemplate datasetTemplate;
        private HierarchicalDataTemplate extdataTemplate;

        public HierarchicalDataTemplate DatasetTemplate
        {
            get { return datasetTemplate; }
            set { datasetTemplate = value; }
        }
        public HierarchicalDataTemplate ExtdataTemplate
        {
            get { return extdataTemplate; }
            set { extdataTemplate = value; }
        }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is DatasetPojo)
                return datasetTemplate;
            else if(item is ExtDataPojo)
                return extdataTemplate;
            // Null and any other item type return null, so WPF falls back to its default
            // presentation for that item.
            return null;
        }
    }
}
