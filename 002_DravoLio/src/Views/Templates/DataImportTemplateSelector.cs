/*
 * Chooses a template for a string item by substring: text containing NONMEM gets
 * NONMEMDataTemplate, and text containing DravoLio Studio gets DRAVOLIODataTemplate.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DravoLio.Views.Templates
{
    public class DataImportTemplateSelector : DataTemplateSelector
    {

        public DataTemplate NONMEMDataTemplate { get; set; }
        public DataTemplate DRAVOLIODataTemplate { get; set; }

        public override DataTemplate SelectTemplate(Object item, DependencyObject container)
        {

            // NONMEMDataTemplate is also the fallback for null items and for strings matching
            // neither text; a string containing both gets NONMEM because that test runs first.
            DataTemplate dt = NONMEMDataTemplate;
            if (item != null)
            {
                string t = (string)item;
                if (t.Contains("NONMEM"))
                {
                    dt = NONMEMDataTemplate;
                }
                else if (t.Contains("DravoLio Studio"))
                {
                    dt = DRAVOLIODataTemplate;
                }
            }
            return dt;
        }
    }
}
