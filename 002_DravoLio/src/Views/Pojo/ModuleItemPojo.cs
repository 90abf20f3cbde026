/*
 * Holds a module entry's title and icon path; ModulesTemplateSelector chooses a template from
 * Title.
 */
namespace DravoLio.Views.Pojo
{
    public class ModuleItemPojo
    {
        public string Title { set; get; }
        public string IconPath { set; get; }
    }
}
