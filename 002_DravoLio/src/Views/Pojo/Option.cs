/*
 * Holds an option's name, custom title and image path as plain strings.
 */
namespace DravoLio.Views.Pojo
{
    public class Option
    {
        public string CustomTitle { get; set; }

        public string Name { get; set; }

        public string ImagePath { get; set; }
    }
}
