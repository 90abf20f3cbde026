/*
 * Chooses a template for result nodes by type: ResultPojo items get ResultTemplate and AssetPojo
 * items get PlotTemplate.
 */
using DravoLio.Views.Pojo.ProjectExplorer;
using System.Windows;
using System.Windows.Controls;

namespace DravoLio.Views.Templates
{
    public class WorkflowChildResultTemplateSelector : DataTemplateSelector
    {
        private DataTemplate resultTemplate;
        private DataTemplate plotTemplate;

        public DataTemplate ResultTemplate
        {
            get { return resultTemplate; }
            set { resultTemplate = value; }
        }
        public DataTemplate PlotTemplate
        {
            get { return plotTemplate; }
            set { plotTemplate = value; }
        }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is ResultPojo)
                return resultTemplate;
            else if (item is AssetPojo)
                return plotTemplate;
            // Null and any other item type return null, so no template from this selector applies.
            return null;
        }
    }
}
