/*
 * Chooses the data template for a graph image item from its CustomTitle. Eight exact strings each
 * map to one of eight template properties assigned from outside the class. CommonTemplate is used
 * for a null item, an empty CustomTitle, or a title that matches none of the eight.
 */
using System.Windows;
using System.Windows.Controls;
using DravoLio.Views.Pojo;

namespace DravoLio.Views.Templates
{
    public class GraphTemplateSelector : DataTemplateSelector
    {
        public DataTemplate CommonTemplate { set; get; }
        public DataTemplate GofGraphTemplate { set; get; }
        public DataTemplate IndFigGraphTemplate { set; get; }
        public DataTemplate VpcGraphTemplate { set; get; }
        public DataTemplate MatrixGraphTemplate { set; get; }
        public DataTemplate BAGraphTemplate { set; get; }
        public DataTemplate VPCLinesGraphTemplate { set; get; }
        public DataTemplate VPCMBMAGraphTemplate { set; get; }
        public DataTemplate ContourGraphTemplate { set; get; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // CommonTemplate is the fallback that is returned whenever no branch below matches.
            DataTemplate content = CommonTemplate;
            if (item != null)
            {
                // The item must be a GraphImageItemPojo; this direct cast throws
                // InvalidCastException for any other type.
                GraphImageItemPojo GraphItem = (GraphImageItemPojo)item;
                if (!string.IsNullOrEmpty(GraphItem.CustomTitle))
                {
                    // Each test compares the whole string, case-sensitively. For example,
                    // "vpc-Lines" does not match "vpc", and "Gof" falls back to CommonTemplate.
                    if (GraphItem.CustomTitle.Equals("gof"))
                    {
                        content = GofGraphTemplate;
                    }
                    else if (GraphItem.CustomTitle.Equals("ind_fig"))
                    {
                        content = IndFigGraphTemplate;
                    }
                    else if (GraphItem.CustomTitle.Equals("vpc"))
                    {
                        content = VpcGraphTemplate;
                    }
                    else if (GraphItem.CustomTitle.Equals("matrix"))
                    {
                        content = MatrixGraphTemplate;
                    }
                    else if (GraphItem.CustomTitle.Equals("B-A"))
                    {
                        content = BAGraphTemplate;
                    }
                    else if (GraphItem.CustomTitle.Equals("vpc-Lines"))
                    {
                        content = VPCLinesGraphTemplate;
                    }
                    else if (GraphItem.CustomTitle.Equals("vpc-MBMA"))
                    {
                        content = VPCMBMAGraphTemplate;
                    }
                    else if (GraphItem.CustomTitle.Equals("contour"))
                    {
                        content = ContourGraphTemplate;
                    }
                }
            }

            return content;
        }
    }
}
