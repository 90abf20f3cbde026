/*
 * Plot node with no data of its own; it only fixes the node type.
 */
namespace DravoLio.Views.Pojo.ProjectExplorer
{
    public class PlotPojo : ProjectPojo
    {
        public PlotPojo()
        {
            this._nodeType = ProjectNodeType.Plot;
        }
    }
}
