/*
 * Picks one of three data templates for a Telerik list box item by comparing the string form of
 * the item's Tag with "User", "Modules" or "Update".
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace dravolio_manager.Template
{
    public class ViewTemplateSelector : DataTemplateSelector
    {
        public DataTemplate UserTemplate { get; set; }
        public DataTemplate ModuleTemplate { get; set; }
        public DataTemplate UpdateTemplate { get; set; }

        public override DataTemplate SelectTemplate(object sender, DependencyObject container)
        {
            var dataTemplate = UserTemplate;
            // A null item, or a Tag matching none of the three strings, falls back to
            // UserTemplate.
            if (sender == null) return dataTemplate;
            // The item must be a RadListBoxItem, or the cast throws InvalidCastException.
            var visualItem = (RadListBoxItem)sender;
            if (visualItem.Tag.ToString() == "User")
            {
                dataTemplate = UserTemplate;
            }
            else if (visualItem.Tag.ToString() == "Modules")
            {
                dataTemplate = ModuleTemplate;
            }
            else if (visualItem.Tag.ToString() == "Update")
            {
                dataTemplate = UpdateTemplate;
            }

            return dataTemplate;
        }
    }
}
