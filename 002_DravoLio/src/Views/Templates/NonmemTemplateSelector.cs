/*
 * Chooses a NONMEM module item's template from among fifteen template properties.
 * WFNBootstrapTemplate is the default. When CustomTitle is non-empty, a chain of tests selects the
 * template, and the first test that matches wins. That first test reads Title, while the remaining
 * fourteen read CustomTitle, so an item whose Title is WFNBootstrap gets WFNBootstrapTemplate
 * whatever its CustomTitle says.
 */
using System.Windows;
using System.Windows.Controls;
using DravoLio.Views.Pojo;

namespace DravoLio.Views.Templates
{
    public class NonmemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate WFNBootstrapTemplate { set; get; }
        public DataTemplate PsNVpcTemplate { set; get; }
        public DataTemplate PsNNpcTemplate { set; get; }
        public DataTemplate PsNBootstrapTemplate { set; get; }
        public DataTemplate PsNScmTemplate { set; get; }
        public DataTemplate PsNSseTemplate { set; get; }
        public DataTemplate PsNLinearizeTemplate { set; get; }
        public DataTemplate PsNSirTemplate { set; get; }
        public DataTemplate PsNFremTemplate { set; get; }
        public DataTemplate PsNCrossvalTemplate { set; get; }
        public DataTemplate PsNMimpTemplate { set; get; }
        public DataTemplate PsNResmodTemplate { set; get; }
        public DataTemplate PsNCddTemplate { set; get; }
        public DataTemplate PsNQaTemplate { set; get; }
        public DataTemplate PsNRunrecordTemplate { set; get; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The default covers a null item, an empty CustomTitle and any CustomTitle that
            // matches none of the tests.
            DataTemplate content = WFNBootstrapTemplate;
            if (item != null)
            {
                // The item must be a NonmemModuleItemPojo; a plain ModuleItemPojo or any other
                // type throws InvalidCastException here.
                NonmemModuleItemPojo ModuleItem = (NonmemModuleItemPojo)item;

                // With a null or empty CustomTitle the default is returned without Title being
                // examined.
                if (!string.IsNullOrEmpty(ModuleItem.CustomTitle))
                {
                    // This test alone reads Title. Example: Title "WFNBootstrap" with CustomTitle
                    // "PsNVpc" yields WFNBootstrapTemplate, because this branch is checked first.
                    if (ModuleItem.Title.Equals("WFNBootstrap"))
                    {
                        content = WFNBootstrapTemplate;
                    }
                    else if (ModuleItem.CustomTitle.Equals("PsNVpc"))
                    {
                        content = PsNVpcTemplate;
                    }
                    else if (ModuleItem.CustomTitle.Equals("PsNNpc"))
                    {
                        content = PsNNpcTemplate;
                    }
                    else if (ModuleItem.CustomTitle.Equals("PsNBootstrap"))
                    {
                        content = PsNBootstrapTemplate;
                    }
                    else if (ModuleItem.CustomTitle.Equals("PsNScm"))
                    {
                        content = PsNScmTemplate;
                    }
                    else if (ModuleItem.CustomTitle.Equals("PsNSse"))
                    {
                        content = PsNSseTemplate;
                    }
                    else if (ModuleItem.CustomTitle.Equals("PsNLinearize"))
                    {
                        content = PsNLinearizeTemplate;
                    }
                    else if (ModuleItem.CustomTitle.Equals("PsNSir"))
                    {
                        content = PsNSirTemplate;
                    }
                    else if (ModuleItem.CustomTitle.Equals("PsNFrem"))
                    {
                        content = PsNFremTemplate;
                    }
                    else if (ModuleItem.CustomTitle.Equals("PsNCrossval"))
                    {
                        content = PsNCrossvalTemplate;
                    }
                    else if (ModuleItem.CustomTitle.Equals("PsNMimp"))
                    {
                        content = PsNMimpTemplate;
                    }
                    else if (ModuleItem.CustomTitle.Equals("PsNResmod"))
                    {
                        content = PsNResmodTemplate;
                    }
                    else if (ModuleItem.CustomTitle.Equals("PsNCdd"))
                    {
                        content = PsNCddTemplate;
                    }
                    else if (ModuleItem.CustomTitle.Equals("PsNQa"))
                    {
                        content = PsNQaTemplate;
                    }
                    else if (ModuleItem.CustomTitle.Equals("PsNRunrecord"))
                    {
                        // This is the last test; a CustomTitle that matches none of the fourteen
                        // strings keeps WFNBootstrapTemplate.
                        content = PsNRunrecordTemplate;
                    }
                }
            }

            return content;
        }
    }
}
