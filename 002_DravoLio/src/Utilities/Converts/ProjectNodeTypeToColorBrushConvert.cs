/*
 * Chooses the foreground brush for a project explorer node from its ProjectNodeType. Datas,
 * Workflows, Asset and Result nodes use the palette's default foreground, Dataset and Workflow
 * nodes use the IconBlue resource, and Extdata and ExtWorkflow nodes use the IconRed resource.
 */
using DravoLio.Views.Pojo.ProjectExplorer;
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace DravoLio.Utilities.Converts
{
    /// <summary>
    /// ProjectExplorer ProjectNodeType To ColorBrush 转换
    /// </summary>
    public class ProjectNodeTypeToColorBrushConvert : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// There is one brush per converter instance, and it is also returned for values that are
        /// not a ProjectNodeType, such as null.
        /// </summary>
        private System.Windows.Media.SolidColorBrush DefaultForegroundColor = new System.Windows.Media.SolidColorBrush(Telerik.Windows.Controls.VisualStudio2013Palette.Palette.DefaultForegroundColor);
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(value is ProjectPojo.ProjectNodeType)
            {
                // Any enum value without a case here, such as one added to ProjectNodeType later,
                // leaves the switch and falls back to the default brush.
                switch((ProjectPojo.ProjectNodeType)value)
                {
                    case ProjectPojo.ProjectNodeType.Datas:
                    case ProjectPojo.ProjectNodeType.Workflows:
                    case ProjectPojo.ProjectNodeType.Asset:
                    case ProjectPojo.ProjectNodeType.Result:
                        
                        return DefaultForegroundColor;
                    case ProjectPojo.ProjectNodeType.Dataset:
                    case ProjectPojo.ProjectNodeType.Workflow:
                        return System.Windows.Application.Current.Resources["IconBlue"];                       
                    case ProjectPojo.ProjectNodeType.Extdata:
                    case ProjectPojo.ProjectNodeType.ExtWorkflow:
                        return System.Windows.Application.Current.Resources["IconRed"];
                        
                }
            }
            return DefaultForegroundColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}
