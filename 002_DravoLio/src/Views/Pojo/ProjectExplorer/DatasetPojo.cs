/*
 * Dataset node for the project explorer. Its constructor sets the node type and builds a six-entry
 * menu: Send to..., a separator, Rename, Update, Delete and Copy. Every item binds a static
 * ProjectExplorerViewModel command shared by all nodes, and passes this node as CommandParameter
 * so the command knows its target. ToolTip composes the name and timestamps each time it is read.
 */
using DravoLio.ViewModels;
using System;
using Telerik.Windows.Controls;
using static NGettext.Wpf.Translation;

namespace DravoLio.Views.Pojo.ProjectExplorer
{
    public class DatasetPojo : DataPojo
    {
        public DatasetPojo()
        {
            // This runs after the DataPojo constructor, so Dataset is the final node type.
            this._nodeType = ProjectNodeType.Dataset;

            //右键菜单
            RadGlyph rgImport = new RadGlyph();
            // The glyph code and the font are paired; the code is looked up in the font named on
            // the next line.
            rgImport.Glyph = GetGlyph("&#xea52;");
            rgImport.Font = "fontello";
            RadMenuItem import = new RadMenuItem
            {
                Header = _("发送到..."),
                Command = ProjectExplorerViewModel.ModuleImportCommand,
                CommandParameter = this,
                Icon = rgImport
            };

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

            RadGlyph rgUpdate = new RadGlyph();
            rgUpdate.Glyph = GetGlyph("&#xee68;");
            rgUpdate.Font = "fontello";
            RadMenuItem update = new RadMenuItem
            {
                Header = _("更新"),
                Command = ProjectExplorerViewModel.UpdateDataCommand,
                CommandParameter = this,
                Icon = rgUpdate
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

            _contextMenu = new RadContextMenu();
            _contextMenu.Items.Add(import);
            // Sets Send to... apart from the editing actions listed below it.
            _contextMenu.Items.Add(new RadMenuSeparatorItem());
            _contextMenu.Items.Add(rename);
            _contextMenu.Items.Add(update);
            _contextMenu.Items.Add(delete);
            _contextMenu.Items.Add(copy);
        }

        public string ToolTip
        {
            get
            {
                // Three lines joined by Environment.NewLine: the translated name label with Name,
                // the created label with CreateTime, then the updated label with ModifyTime.
                return $"{_("名称: ")}{Name}{System.Environment.NewLine}{_("创建时间: ")}{CreateTime}{System.Environment.NewLine}{_("更新时间: ")}{ModifyTime}";
            }
        }


    }
}
