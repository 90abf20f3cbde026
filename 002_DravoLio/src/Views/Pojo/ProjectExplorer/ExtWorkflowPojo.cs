/*
 * Holds one ExtWorkflow node of the project tree: its absolute and relative paths, a Lst value, a
 * table list, a table flag and a model result, plus a context menu whose copy and plot items send
 * this node to commands of ProjectExplorerViewModel. ToolTip is computed from creation time,
 * modification time, AbsPath and ModelResult, so the setters of AbsPath and ModelResult raise a
 * ToolTip change as well as their own, and RefreshToolTips covers the other inputs. CopySelf
 * clones the node and gives the clone its own menu so its commands act on the copy.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DravoLio.ViewModels;
using Telerik.Windows.Controls;
using DravoLio.Managers;
using NGettext.Wpf;

namespace DravoLio.Views.Pojo.ProjectExplorer
{
    public class ExtWorkflowPojo : WorkflowsPojo
    {

        private LstPojo _lst;
        private List<TablePojo> _tblList;
        private string _modelResult;
        private bool _hasTabel;
        private string _absPath;

        public ExtWorkflowPojo()
        {
            this._nodeType = ProjectNodeType.ExtWorkflow;
            RadGlyph copyGlyph = new RadGlyph { Glyph = GetGlyph("&#xf24d;"), Font = "fontello" };
            // IsEnabled is read from the environment's PsnEnabled flag once, at construction;
            // later changes to HasPsN do not reach this item.
            RadMenuItem copyItem = new RadMenuItem { IsEnabled = this.HasPsN, Header = Translation._("复制"), Command = ProjectExplorerViewModel.CopyCommand, CommandParameter = this, Icon = copyGlyph };
            RadGlyph plotGlyph = new RadGlyph { Glyph = GetGlyph("&#xf1fe;"), Font = "fontello" };
            // _hasTabel is still false here, so the plot item starts disabled; setting HasTabel
            // later does not update it, while CopySelf reads HasTabel when building the copy's
            // menu.
            RadMenuItem plotItem = new RadMenuItem { IsEnabled = this._hasTabel, Header = Translation._("作图"), Command = ProjectExplorerViewModel.CreatePlotCommand, CommandParameter = this, Icon = plotGlyph };
            this._contextMenu = new RadContextMenu();
            this._contextMenu.Items.Add(copyItem);
            this._contextMenu.Items.Add(plotItem);
            // Starts non-null, so TblList returns an empty list until replaced.
            this._tblList = new List<TablePojo>();
        }

        public String AbsPath
        { 
            get
            {
                return _absPath;
            }
            set
            {
                if (_absPath != value)
                {
                    _absPath = value;
                    OnPropertyChanged("AbsPath");
                    OnPropertyChanged("ToolTip");
                }
            }
        }
        /// <summary>
        /// lixoft workspaces relative path
        /// </summary>
        public String RelPath { get; set; }
        /// <summary>
        /// Hides ProjectPojo.Assets with a separate property; a ProjectPojo reference to this node
        /// reaches the base property's value instead.
        /// </summary>
        public AssetsPojo Assets { get; set; }
        public LstPojo Lst
        {
            get
            {
                return this._lst;
            }
            set
            {
                if (this._lst != value)
                {
                    this._lst = value;
                    OnPropertyChanged("Lst");
                }
            }
        }

        /// <summary>
        /// The setter compares references, so adding to or removing from the current list raises no
        /// change.
        /// </summary>
        public List<TablePojo> TblList
        {
            get
            {
                return this._tblList;
            }
            set
            {
                if (this._tblList != value)
                {
                    this._tblList = value;
                    OnPropertyChanged("TblList");
                }
            }
        }
        /// <summary>
        /// xls结果
        /// </summary>
        public Boolean HasTabel
        {
            get
            {
                return this._hasTabel;
            }
            set
            {
                if (this._hasTabel != value)
                {
                    this._hasTabel = value;
                    OnPropertyChanged("HasTabel");
                }
            }
        }

        public bool HasPsN
        {
            get
            {
                return EnvironmentManager.DravolioEnvironment.PsnEnabled;
            }
        }

        /// <summary>
        /// 模型执行结果
        /// </summary>
        public string ModelResult
        {
            get
            {
                return this._modelResult;
            }
            set
            {
                if (this._modelResult != value)
                {
                    this._modelResult = value;
                    OnPropertyChanged("ModelResult");
                    OnPropertyChanged("ToolTip");
                }
            }
        }

        /// <summary>
        /// Built on each read: creation time, modification time and AbsPath on three lines, each
        /// label run through Translation._, with ModelResult appended on a fourth line when
        /// non-empty.
        /// </summary>
        public new String ToolTip
        {
            get
            {
                string tooltip = Translation._("创建时间: ") + this.CreateTime +Environment.NewLine
                +Translation._("更新时间: ") + this.ModifyTime + Environment.NewLine
                +Translation._("文件路径: ") + AbsPath;
                if(!string.IsNullOrEmpty(ModelResult))
                {
                    tooltip += Environment.NewLine + ModelResult;
                }
                return tooltip;
            }
        }

        /// <summary>
        /// CreateTime is an auto-property that raises no change, so callers use this to make
        /// bindings re-read ToolTip.
        /// </summary>
        public void RefreshToolTips()
        {
            OnPropertyChanged("ToolTip");
        }

        /// <summary>
        /// The base clone shares this node's fields, then gets a fresh menu; its copy item does not
        /// set IsEnabled, unlike the constructor's, and the plot item follows HasTabel at copy
        /// time.
        /// </summary>
        public override ProjectPojo CopySelf()
        {
            ProjectPojo copy = base.CopySelf();
            RadGlyph copyGlyph = new RadGlyph { Glyph = GetGlyph("&#xf24d;"), Font = "fontello" };
            RadMenuItem copyItem = new RadMenuItem { Header = Translation._("复制"), Command = ProjectExplorerViewModel.CopyCommand, CommandParameter = copy, Icon = copyGlyph };
            RadGlyph plotGlyph = new RadGlyph { Glyph = GetGlyph("&#xf1fe;"), Font = "fontello" };
            RadMenuItem plotItem = new RadMenuItem { IsEnabled = this.HasTabel, Header = Translation._("作图"), Command = ProjectExplorerViewModel.CreatePlotCommand, CommandParameter = copy, Icon = plotGlyph };
            RadContextMenu contextMenu = new RadContextMenu();
            contextMenu.Items.Add(copyItem);
            contextMenu.Items.Add(plotItem);
            copy.ContextMenu = contextMenu;
            return copy;
        }
    }
}
