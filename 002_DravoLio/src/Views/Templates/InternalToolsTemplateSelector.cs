/*
 * Returns VPCResultsTemplate for every item: the Name check chooses the same template the default
 * already holds.
 */
using DravoLio.Views.Pojo;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DravoLio.Views.Templates
{
    public class InternalToolsTemplateSelector : DataTemplateSelector
    {
        public DataTemplate VPCResultsTemplate { get; set; }
        public override DataTemplate SelectTemplate(Object item, DependencyObject container)
        {

            // Null items and Options with any other Name also get VPCResultsTemplate.
            DataTemplate dt = VPCResultsTemplate;
            if (item != null)
            {
                Option o = (Option)item;
                if (!String.IsNullOrEmpty(o.Name) && o.Name.Equals("VPCResults"))
                {
                    dt = VPCResultsTemplate;
                }
            }
            return dt;
        }
    }
}
