/*
 * A module entry with an added CustomTitle, which NonmemTemplateSelector matches against.
 */
namespace DravoLio.Views.Pojo
{
    public class NonmemModuleItemPojo : ModuleItemPojo
    {
        public string CustomTitle { set; get; }
    }
}
