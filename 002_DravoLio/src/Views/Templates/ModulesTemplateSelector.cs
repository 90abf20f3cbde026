/*
 * Chooses a module's content template from its Title. WFN, PsN, PK and BE each map to a template,
 * and WFNContentTemplate doubles as the fallback for a null item, an empty title or an unknown
 * title.
 */
using System.Windows;
using System.Windows.Controls;
using DravoLio.Views.Pojo;

namespace DravoLio.Views.Templates
{
    public class ModulesTemplateSelector : DataTemplateSelector
    {
        public DataTemplate WFNContentTemplate { set; get; }

        public DataTemplate PsNContentTemplate { set; get; }

        public DataTemplate PKContentTemplate { set; get; }

        public DataTemplate BEContentTemplate { set; get; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Because the default is WFNContentTemplate, an unmatched title looks the same as an
            // explicit WFN match.
            DataTemplate content = WFNContentTemplate;
            if (item != null)
            {
                // The cast accepts a ModuleItemPojo or a subclass such as NonmemModuleItemPojo;
                // any other type throws InvalidCastException.
                ModuleItemPojo GraphItem = (ModuleItemPojo)item;
                // Titles are compared exactly and case-sensitively, so "psn" or "Pk" falls through
                // to the default.
                if (!string.IsNullOrEmpty(GraphItem.Title))
                {
                    if (GraphItem.Title.Equals("WFN"))
                    {
                        content = WFNContentTemplate;
                    }
                    else if (GraphItem.Title.Equals("PsN"))
                    {
                        content = PsNContentTemplate;
                    }
                    else if (GraphItem.Title.Equals("PK"))
                    {
                        content = PKContentTemplate;
                    }
                    else if (GraphItem.Title.Equals("BE"))
                    {
                        content = BEContentTemplate;
                    }
                }
            }

            return content;
        }
    }
}
