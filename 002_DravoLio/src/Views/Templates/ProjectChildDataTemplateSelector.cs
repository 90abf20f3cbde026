/*
 * Chooses the template for a project's child node by its NodeType: Datas nodes get the template
 * set through DravolioDataTemplate, and Workflows nodes get WorkflowsTemplate.
 */
using DravoLio.Views.Pojo.ProjectExplorer;
using System.Windows;
using System.Windows.Controls;

namespace DravoLio.Views.Templates
{
    public class ProjectChildDataTemplateSelector : DataTemplateSelector
    {
        private HierarchicalDataTemplate masdataTemplate;
        private HierarchicalDataTemplate workflowsTemplate;

        /// <summary>
        /// Exposed as DravolioDataTemplate but stored in masdataTemplate, which SelectTemplate
        /// returns for Datas nodes.
        /// </summary>
        public HierarchicalDataTemplate DravolioDataTemplate
        {
            get { return masdataTemplate; }
            set { masdataTemplate = value; }
        }
        public HierarchicalDataTemplate WorkflowsTemplate
        {
            get { return workflowsTemplate; }
            set { workflowsTemplate = value; }
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            ProjectPojo proj = item as ProjectPojo;
            if (proj.NodeType == ProjectPojo.ProjectNodeType.Datas)
                return masdataTemplate;
            else if (proj.NodeType == ProjectPojo.ProjectNodeType.Workflows)
                return workflowsTemplate;
            // Any other NodeType gets null, leaving WPF's default presentation.
            return null;
        }
    }
}
