/*
 * Base node of the project explorer tree, raising PropertyChanged for the values a tree view binds
 * to: name, selection, expansion, context menu and a tooltip signal from ModifyTime. Subclasses
 * set the node type through the protected field in their constructors and may build _contextMenu
 * there. Children live in an ObservableCollection whose getter links each child without a Parent
 * back to this node, so the parent chain forms as the tree reads Child. CopySelf gives a shallow
 * clone, and GetGlyph converts a hex character reference into one character for icon fonts.
 */
using DravoLio.Properties;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using Telerik.Windows.Controls;

namespace DravoLio.Views.Pojo.ProjectExplorer
{
    public class ProjectPojo : INotifyPropertyChanged
    {
        private string _name;
        private string _modifyTime;
        private string _toolTip;
        private bool _selected;
        private bool _expanded;
        protected ProjectNodeType _nodeType;
        protected RadContextMenu _contextMenu;
        /// <summary>
        /// Public field behind Child; replacing it through either the field or the setter raises no
        /// PropertyChanged.
        /// </summary>
        public ObservableCollection<ProjectPojo> _child;
        public enum ProjectNodeType
        {
            None,
            Datas,
            Dataset,
            Extdata,
            Workflows,               //Collection of workflows 
            Workflow,                //Superclass to all workflows which create scenario-based model file - EVERYTHING EXCEPT mavaluate
            ExtWorkflow,             //Superclass to all workflows which directly use an external model file - ONLY FOR mavaluate
            Assets,                  //super node for all node which need config.json
            Asset,
            Plot,
            Lst,
            Attach,
            Results,                 //xpdb,lst,plt_rdata
            Result,                  //result in Lixoft workspace
            Table,                   //output tables
            Webpage                  //webpage
        };

        public ProjectPojo() //constructor
        {
            // Assigning a collection here keeps _child non-null; a null _child would make the
            // Child getter throw in its loop.
            this.Child = new ObservableCollection<ProjectPojo>();
            this._nodeType = ProjectNodeType.None;
            this._expanded = true;
        }

        #region 集合基本方法
        /// <summary>
        /// Returns the node itself; RefreshSelf raises "Self" so any binding on Self re-evaluates
        /// even though the reference has not changed.
        /// </summary>
        public ProjectPojo Self
        {
            get
            {
                return this;
            }
        }
        public void RefreshSelf()
        {
            OnPropertyChanged("Self");
        }
        public ProjectPojo Parent { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }


        /// <summary>
        /// 节点类别
        /// </summary>
        public ProjectNodeType NodeType
        {
            get
            {
                return this._nodeType;
            }
        }
        /// <summary>
        /// MD5
        /// </summary>
        public String ID { get; set; }

        /// <summary>
        /// 节点显示名称
        /// </summary>
        public String Name
        {
            get
            {
                return this._name;
            }
            set
            {
                if (this._name != value)
                {
                    this._name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// 更新时间
        /// </summary>
        public String ModifyTime
        {
            get
            {
                return this._modifyTime;
            }
            // Only ToolTip is announced; a binding on ModifyTime itself is not notified of the new
            // value.
            set
            {
                if (this._modifyTime != value)
                {
                    this._modifyTime = value;
                    OnPropertyChanged("ToolTip");
                }
            }
        }

        /// <summary>
        /// 节点是否选中
        /// </summary>
        public Boolean Selected
        {
            get
            {
                return this._selected;
            }
            set
            {
                if (this._selected != value)
                {
                    this._selected = value;
                    OnPropertyChanged("Selected");
                }
            }
        }

        /// <summary>
        /// 节点是否展开
        /// </summary>
        public Boolean Expanded
        {
            get
            {
                return this._expanded;
            }
            set
            {
                if (this._expanded != value)
                {
                    this._expanded = value;
                    OnPropertyChanged("Expanded");
                }
            }
        }

        /// <summary>
        /// Created time
        /// </summary>
        public String CreateTime { get; set; }

        /// <summary>
        /// 子节点集合
        /// Display list through the Treeview view of the Binding
        /// </summary>
        public ObservableCollection<ProjectPojo> Child
        {
            // Example: a child added to the collection after the last read has no Parent until
            // Child is read again; a child that already has a Parent keeps it, even if it now sits
            // under another node.
            get
            { 
                foreach (ProjectPojo pojo in this._child)
                {
                    if(pojo.Parent == null)
                    {
                        pojo.Parent = this;
                    }                    
                }
                return this._child;
            }
            set
            {
                if (this._child != value)
                {
                    this._child = value;
                }
            }
        }

        public RadContextMenu ContextMenu
        {
            get
            {
                return this._contextMenu;
            }
            set
            {
                if (this._contextMenu != value)
                {
                    this._contextMenu = value;
                    OnPropertyChanged("ContextMenu");
                }
            }
        }

        #endregion

        /// <summary>
        /// MemberwiseClone copies references: the clone shares the same _child collection, Parent,
        /// context menu and PropertyChanged handlers, so listeners of the original also receive the
        /// clone's change events, with the clone as sender.
        /// </summary>
        public virtual ProjectPojo CopySelf()
        {
            return (ProjectPojo)this.MemberwiseClone();
        }

        //config.json
        public AssetsPojo Assets { get; set; }
        public WorkspacePojo Workspace { get; set; }
        //glyph
        protected String GetGlyph(String hexCode)
        {
            // Example: "&#xf24d;" gives Substring(3, 4) = "f24d", parsed as hex to 0xF24D and
            // returned as that one character. The input needs four hex digits starting at index 3,
            // or Substring or Parse throws.
            int code = int.Parse(hexCode.Substring(3, 4), NumberStyles.HexNumber);
            return ((char)code).ToString();
                        
        }
    }
}
