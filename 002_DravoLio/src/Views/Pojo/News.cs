/*
 * Holds a news entry's title, description, date and link, all as plain strings.
 */
using System;

namespace DravoLio.Views.Pojo
{
    public class News
    {
        public String Title { get; set; }
        public String Description { get; set; }
        public String Date { get; set; }
        public String LinkUrl { get; set; }
    }
}
