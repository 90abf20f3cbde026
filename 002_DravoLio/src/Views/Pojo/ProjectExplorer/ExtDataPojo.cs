/*
 * External data node that records a type and two path strings. Its menu offers New model file from
 * template, Update configuration, Data exploration and Delete. Each item is bound to a static
 * ProjectExplorerViewModel command with this node as the parameter.
 */
using DravoLio.ViewModels;
using System;
using Telerik.Windows.Controls;
using static NGettext.Wpf.Translation;

namespace DravoLio.Views.Pojo.ProjectExplorer
{
    public class ExtDataPojo : DataPojo
    {
        /// <summary>
        /// These are plain public fields, not properties, so assigning them raises no
        /// PropertyChanged and WPF bindings cannot target them.
        /// </summary>
        public string Type;
        public string AbsPath;
        public string RelPath;

        public ExtDataPojo()
        {
            this._nodeType = ProjectNodeType.Extdata;

            RadMenuItem codeTemplate = new RadMenuItem
            {
                Header = _("从模板新建模型文件"),
                Command = ProjectExplorerViewModel.CreateModelByCodeTemplateCommand,
                CommandParameter = this
            };

            RadGlyph rgUpdate = new RadGlyph();
            rgUpdate.Glyph = GetGlyph("&#xee68;");
            rgUpdate.Font = "fontello";
            RadMenuItem update = new RadMenuItem
            {
                Header = _("更新配置"),
                Command = ProjectExplorerViewModel.UpdateDataCommand,
                CommandParameter = this,
                Icon = rgUpdate
            };

            RadMenuItem exploreData = new RadMenuItem
            {
                Header = _("数据探索"),
                Command = ProjectExplorerViewModel.DataExploreCommand,
                CommandParameter = this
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

            // The order of the Add calls is the order shown: template, update configuration, data
            // exploration, delete.
            _contextMenu = new RadContextMenu();
            _contextMenu.Items.Add(codeTemplate);
            _contextMenu.Items.Add(update);
            _contextMenu.Items.Add(exploreData);
            _contextMenu.Items.Add(delete);
        }

        public string ToolTip
        {
            get
            {
                // Shows AbsPath after the translated name label; a null AbsPath interpolates as
                // empty, which leaves just the label.
                return $"{_("名称: ")}{AbsPath}";
            }
        }
    }
}
