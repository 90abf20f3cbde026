/*
 * Workflow node in the project explorer. The constructor sets its node type, creates an empty
 * resource dictionary, and creates a child ResultsPojo whose Parent points back to this workflow.
 * It also builds a four-item menu of Rename, Delete, Copy and Export results, each tied to a
 * static ProjectExplorerViewModel command with this node as the parameter. CopySelf takes the base
 * copy and rebuilds the same four items with the copy as the parameter. Verification, ResourcesDic
 * and Results notify on change; Algorithm does not.
 */
using System.Collections.Generic;
using DravoLio.Utilities.Helpers;
using DravoLio.ViewModels;
using Telerik.Windows.Controls;
using static NGettext.Wpf.Translation;

namespace DravoLio.Views.Pojo.ProjectExplorer
{
    public class WorkflowPojo : ProjectPojo
    {
        /// <summary>
        /// Null until the constructor assigns it through ResourcesDic; that first assignment passes
        /// the inequality check and so notifies.
        /// </summary>
        private Dictionary<string, string> _resourcesDic;
        private ResultsPojo _results;
        /// <summary>
        /// Starts empty, not null, so readers get an empty string before any verification is set.
        /// </summary>
        private string _verification = "";

        /// <summary>
        /// An auto-property with no notification, so bindings will not see later changes to
        /// Algorithm.
        /// </summary>
        public string Algorithm
        {
            get;
            set;
        }

        public WorkflowPojo()
        {
            this._nodeType = ProjectNodeType.Workflow;

            // Set through the properties rather than the fields, so the usual change check and
            // notification run even here.
            ResourcesDic = new Dictionary<string, string>();
            Results = new ResultsPojo();
            // Set after Results is assigned, linking the child results node back to this workflow.
            Results.Parent = this;

            RadGlyph rgRename = new RadGlyph();
            rgRename.Glyph = GetGlyph("&#xed3a;");
            rgRename.Font = "fontello";
            RadMenuItem rename = new RadMenuItem
            {
                Header = _("重命名"),
                Command = ProjectExplorerViewModel.RenameCommand,
                CommandParameter = this,
                Icon = rgRename
            };

            RadGlyph rgDelete = new RadGlyph();
            rgDelete.Glyph = GetGlyph("&#xe10c;");
            rgDelete.Font = "TelerikWebUI";
            RadMenuItem delete = new RadMenuItem
            {
                Header = _("删除"),
                Command = ProjectExplorerViewModel.DeleteCommand,
                CommandParameter = this,
                Icon = rgDelete
            };

            RadGlyph rgCopy = new RadGlyph();
            rgCopy.Glyph = GetGlyph("&#xf24d;");
            rgCopy.Font = "fontello";
            RadMenuItem copy = new RadMenuItem
            {
                Header = _("复制"),
                Command = ProjectExplorerViewModel.CopyCommand,
                CommandParameter = this,
                Icon = rgCopy
            };

            RadGlyph rgExport = new RadGlyph();
            rgExport.Glyph = GetGlyph("&#xf081;");
            rgExport.Font = "fontello";
            RadMenuItem export = new RadMenuItem
            {
                Header = _("导出结果"),
                Command = ProjectExplorerViewModel.ExportResultCommand,
                CommandParameter = this,
                Icon = rgExport
            };

            // The order is Rename, Delete, Copy, Export results; CopySelf adds the same items in
            // the same order so a copy's menu looks identical.
            _contextMenu = new RadContextMenu();
            _contextMenu.Items.Add(rename);
            _contextMenu.Items.Add(delete);
            _contextMenu.Items.Add(copy);
            _contextMenu.Items.Add(export);
        }

        /// <summary>
        /// 验证信息
        /// </summary>
        public string Verification
        {
            set
            {
                if (_verification != value)
                {
                    _verification = value;
                    OnPropertyChanged("Verification");
                }
            }
            get
            {
                return _verification;
            }
        }

        public Dictionary<string, string> ResourcesDic
        {
            set
            {
                // Reference comparison: editing entries in the current dictionary raises nothing,
                // and only assigning a different instance notifies.
                if (_resourcesDic != value)
                {
                    _resourcesDic = value;
                    OnPropertyChanged("ResourcesDic");
                }
            }
            get
            {
                return _resourcesDic;
            }
        }

        /// <summary>
        /// Assigning a new ResultsPojo here does not set its Parent; only the constructor links
        /// Results.Parent to this workflow.
        /// </summary>
        public ResultsPojo Results
        {
            set
            {
                if (_results != value)
                {
                    _results = value;
                    OnPropertyChanged("Results");
                }
            }
            get
            {
                return _results;
            }
        }

        public override ProjectPojo CopySelf()
        {
            // The base creates the copy; everything after this only gives it a menu whose commands
            // target result instead of this node.
            var result = base.CopySelf();
            RadGlyph rgRename = new RadGlyph();
            rgRename.Glyph = GetGlyph("&#xed3a;");
            rgRename.Font = "fontello";
            RadMenuItem rename = new RadMenuItem
            {
                Header = _("重命名"),
                Command = ProjectExplorerViewModel.RenameCommand,
                CommandParameter = result,
                Icon = rgRename
            };
            RadGlyph rgDelete = new RadGlyph();
            rgDelete.Glyph = GetGlyph("&#xe10c;");
            rgDelete.Font = "TelerikWebUI";
            RadMenuItem delete = new RadMenuItem
            {
                Header = _("删除"),
                Command = ProjectExplorerViewModel.DeleteCommand,
                CommandParameter = result,
                Icon = rgDelete
            };

            RadGlyph rgCopy = new RadGlyph();
            rgCopy.Glyph = GetGlyph("&#xf24d;");
            rgCopy.Font = "fontello";
            RadMenuItem copy = new RadMenuItem
            {
                Header = _("复制"),
                Command = ProjectExplorerViewModel.CopyCommand,
                CommandParameter = result,
                Icon = rgCopy
            };

            RadGlyph rgExport = new RadGlyph();
            rgExport.Glyph = GetGlyph("&#xf081;");
            rgExport.Font = "fontello";
            RadMenuItem export = new RadMenuItem
            {
                Header = _("导出结果"),
                Command = ProjectExplorerViewModel.ExportResultCommand,
                CommandParameter = result,
                Icon = rgExport
            };

            RadContextMenu contextMenu = new RadContextMenu();
            contextMenu.Items.Add(rename);
            contextMenu.Items.Add(delete);
            contextMenu.Items.Add(copy);
            contextMenu.Items.Add(export);
            // Assigned through the copy's ContextMenu property, so the copy's menu is this new
            // one.
            result.ContextMenu = contextMenu;
            return result;
        }

        public string ToolTip
        {
            get
            {
                // Three lines separated by Environment.NewLine: the translated name label with
                // Name, the created label with CreateTime, then the updated label with ModifyTime.
                return $"{_("名称: ")}{Name}{System.Environment.NewLine}{_("创建时间: ")}{CreateTime}{System.Environment.NewLine}{_("更新时间: ")}{ModifyTime}";
            }
        }
    }
}
