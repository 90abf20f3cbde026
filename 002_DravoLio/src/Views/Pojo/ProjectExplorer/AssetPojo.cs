/*
 * Defines the asset node of the project explorer. The constructor fixes the node type and builds a
 * right-click menu with Rename, Delete and Copy. Each item binds a static ProjectExplorerViewModel
 * command that all nodes share, and passes this node as its parameter so the command knows its
 * target. CopySelf lets the base make the copy and then gives that copy its own menu, and ToolTip
 * formats the timestamps each time it is read.
 */
using DravoLio.ViewModels;
using System;
using Telerik.Windows.Controls;
using static NGettext.Wpf.Translation;

namespace DravoLio.Views.Pojo.ProjectExplorer
{
    public class AssetPojo : WorkflowsPojo
    {
        public AssetPojo()
        {
            // The WorkflowsPojo constructor runs first and sets Workflows, so this assignment is
            // what makes an asset report Asset.
            this._nodeType = ProjectNodeType.Asset;

            //右键菜单
            RadGlyph rgRename = new RadGlyph();
            // A glyph code is looked up in the font named on the next line, so change the code and
            // the font together.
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

            // Menu order follows the Add calls: Rename, Delete, Copy.
            _contextMenu = new RadContextMenu();
            _contextMenu.Items.Add(rename);
            _contextMenu.Items.Add(delete);
            _contextMenu.Items.Add(copy);
        }

        public string ToolTip
        {
            get
            {
                // Built anew on each read. The result is two lines: the translated created-time
                // label and CreateTime, then Environment.NewLine, then the translated updated-time
                // label and ModifyTime.
                return $"{_("创建时间: ")}{CreateTime}{Environment.NewLine}{_("更新时间: ")}{ModifyTime}";
            }
        }

        public override ProjectPojo CopySelf()
        {
            // The new items pass result, not this, as CommandParameter, so a command invoked from
            // the copy's menu acts on the copy.
            var result = base.CopySelf();
            RadMenuItem rename = new RadMenuItem
            {
                Header = _("重命名"),
                Command = ProjectExplorerViewModel.RenameCommand,
                CommandParameter = result
            };
            RadMenuItem delete = new RadMenuItem
            {
                Header = _("删除"),
                Command = ProjectExplorerViewModel.DeleteCommand,
                CommandParameter = result
            };
            RadMenuItem copy = new RadMenuItem
            {
                Header = _("复制"),
                Command = ProjectExplorerViewModel.CopyCommand,
                CommandParameter = result
            };
            RadContextMenu contextMenu = new RadContextMenu();
            contextMenu.Items.Add(rename);
            contextMenu.Items.Add(delete);
            contextMenu.Items.Add(copy);
            result.ContextMenu = contextMenu;
            return result;
        }
    }
}
