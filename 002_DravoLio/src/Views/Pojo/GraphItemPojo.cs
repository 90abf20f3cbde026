/*
 * Groups graph image items under a category and a title; ImageItems stays null until a caller
 * assigns it.
 */
using System.Collections.ObjectModel;

namespace DravoLio.Views.Pojo
{
    public class GraphItemPojo
    {
        public string Category { set; get; }
        public string Title { set; get; }
        public ObservableCollection<GraphImageItemPojo> ImageItems { set; get; }
    }
}
