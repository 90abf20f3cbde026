/*
 * Chooses a template for an Option by its CustomTitle: General, WFN, PsN and Workflow each map to
 * the template of that name. Titles are compared exactly, so case matters.
 */
using DravoLio.Views.Pojo;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DravoLio.Views.Templates
{
    public class GlobalOptionsTemplateSelector : DataTemplateSelector
    {
        public DataTemplate GeneralTemplate { get; set; }
        public DataTemplate WFNTemplate { get; set; }
        public DataTemplate PsNTemplate { get; set; }
        public DataTemplate WorkflowTemplate { get; set; }

        public override DataTemplate SelectTemplate(Object item, DependencyObject container)
        {

            // GeneralTemplate is the fallback for a null item, a null or empty CustomTitle, and
            // any other title, such as general in lower case.
            DataTemplate dt = GeneralTemplate;
            if (item != null)
            {
                // The cast expects every non-null item to be an Option instance.
                Option o = (Option)item;
                if (!String.IsNullOrEmpty(o.CustomTitle))
                {
                    if (o.CustomTitle.Equals("General"))
                    {
                        dt = GeneralTemplate;
                    }
                    else if (o.CustomTitle.Equals("WFN"))
                    {
                        dt = WFNTemplate;
                    }
                    else if (o.CustomTitle.Equals("PsN"))
                    {
                        dt = PsNTemplate;
                    }
                    else if (o.CustomTitle.Equals("Workflow"))
                    {
                        dt = WorkflowTemplate;
                    }
                }
            }
            return dt;
        }
    }
}
