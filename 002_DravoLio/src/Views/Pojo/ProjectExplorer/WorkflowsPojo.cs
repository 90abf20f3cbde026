/*
 * Container node for workflows; it sets only the node type, which subclasses such as AssetPojo
 * overwrite in their own constructors.
 */
namespace DravoLio.Views.Pojo.ProjectExplorer
{
    public class WorkflowsPojo : ProjectPojo
    {
        public WorkflowsPojo()
        {
            this._nodeType = ProjectNodeType.Workflows;
        }
    }
}
