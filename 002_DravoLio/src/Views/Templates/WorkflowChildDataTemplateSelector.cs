/*
 * Chooses a tree node template by item type: WorkflowPojo items get WorkflowTemplate and
 * ExtWorkflowPojo items get ExtworkflowTemplate.
 */
using DravoLio.Views.Pojo.ProjectExplorer;
using System.Windows;
using System.Windows.Controls;

namespace DravoLio.Views.Templates
{
    public class WorkflowChildDataTemplateSelector : DataTemplateSelector
    {
        private HierarchicalDataTemplate workflowTemplate;
        private HierarchicalDataTemplate extworkflowTemplate;

        public HierarchicalDataTemplate WorkflowTemplate
        {
            get { return workflowTemplate; }
            set { workflowTemplate = value; }
        }
        public HierarchicalDataTemplate ExtworkflowTemplate
        {
            get { return extworkflowTemplate; }
            set { extworkflowTemplate = value; }
        }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Tested with is, so subclasses of these types match too, and null matches neither.
            if (item is WorkflowPojo)
                return workflowTemplate;
            else if (item is ExtWorkflowPojo)
                return extworkflowTemplate;
            // Other types get null and fall back to WPF's default presentation.
            return null;
        }
    }
}
