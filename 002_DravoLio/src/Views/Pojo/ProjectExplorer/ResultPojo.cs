/*
 * Result node whose menu has a single Send to... item, bound to the static ModuleImportCommand
 * with this node as the parameter, so the command receives the result it was invoked on.
 */
using DravoLio.ViewModels;
using Telerik.Windows.Controls;
using static NGettext.Wpf.Translation;

namespace DravoLio.Views.Pojo.ProjectExplorer
{
    public class ResultPojo : ProjectPojo
    {
        public ResultPojo()
        {
            this._nodeType = ProjectNodeType.Result;
            //右键菜单
            RadGlyph rgImport = new RadGlyph();
            rgImport.Glyph = GetGlyph("&#xea52;");
            rgImport.Font = "fontello";
            RadMenuItem import = new RadMenuItem
            {
                Header = _("发送到..."),
                Command = ProjectExplorerViewModel.ModuleImportCommand,
                CommandParameter = this,
                Icon = rgImport
            };
            _contextMenu = new RadContextMenu();
            _contextMenu.Items.Add(import);
        }
    }
}
