/*
 * Project tree node whose only addition to ProjectPojo is setting its node type to Datas.
 */
using System.Windows;
using System.Windows.Controls;

namespace DravoLio.Views.Pojo.ProjectExplorer
{
    public class DataPojo : ProjectPojo
    {
     
        public DataPojo()
        {
            this._nodeType = ProjectNodeType.Datas;
        }
       
    }
}
