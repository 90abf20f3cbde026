/*
 * Node for a workspace attachment; it sets the node type to Attach and carries Type, Attribute and
 * Key strings that raise no change notifications.
 */
using System;

namespace DravoLio.Views.Pojo.ProjectExplorer
{
    /// <summary>
    /// 工作区文件pojo
    /// </summary>
    public class AttachPojo : ProjectPojo
    {
        public AttachPojo()
        {
            this._nodeType = ProjectNodeType.Attach;
        }

        public string Type { set; get; }

        public string Attribute { set; get; }

        public string Key { set; get; }
    }
}
