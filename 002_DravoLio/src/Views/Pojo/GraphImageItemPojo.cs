/*
 * Holds one graph image's title, image path and flags; GraphTemplateSelector picks the image's
 * template from CustomTitle.
 */
namespace DravoLio.Views.Pojo
{
    public class GraphImageItemPojo
    {
        public string Title { get; set; }
        public bool Selected { get; set; }
        public string ImagePath { get; set; }
        public string CustomTitle { get; set; }
        public bool Enabled { get; set; }
    }
}
