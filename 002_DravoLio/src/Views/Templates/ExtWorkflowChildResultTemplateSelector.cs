/*
 * Maps result nodes to templates by type: TablePojo goes to TableTemplate, AssetPojo to
 * PlotTemplate and WebpagePojo to WebpageTemplate. The templates are supplied through properties.
 */
using DravoLio.Views.Pojo.ProjectExplorer;
using System.Windows;
using System.Windows.Controls;

namespace DravoLio.Views.Templates
{
    public class ExtWorkflowChildResultTemplateSelector : DataTemplateSelector
    {
        private DataTemplate tableTemplate;
        private DataTemplate plotTemplate;
        private DataTemplate webpageTemplate;

        public DataTemplate TableTemplate
        {
            get { return tableTemplate; }
            set { tableTemplate = value; }
        }
        public DataTemplate PlotTemplate
        {
            get { return plotTemplate; }
            set { plotTemplate = value; }
        }
        public DataTemplate WebpageTemplate
        {
            get { return webpageTemplate; }
            set { webpageTemplate = value; }
        }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Tests use is, so subclasses of these types match too, and they run in order, so the
            // first matching type wins.
            if (item is TablePojo)
                return tableTemplate;
            else if (item is AssetPojo)
                return plotTemplate;
            else if (item is WebpagePojo)
                return webpageTemplate;
            // Null and items of any other type get no template from this selector, leaving WPF's
            // default presentation.
            return null;
        }
    }
}
