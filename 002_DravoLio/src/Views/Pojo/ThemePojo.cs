/*
 * Holds a theme's title and image path.
 */
namespace DravoLio.Views.Pojo
{
    public class ThemePojo
    {
        public string Title { set; get; }
        public string ImagePath { set; get; }
    }
}
