/*
 * Webpage node shaped like the table node but without a parameter map. It has a type and two path
 * strings as notifying properties, and a menu with only Delete record. Its tooltip shows the
 * timestamps and a full file path built from AbsPath and RelPath on each read.
 */
using System;
using DravoLio.Utilities.Helpers;
using DravoLio.ViewModels;
using Telerik.Windows.Controls;
using static NGettext.Wpf.Translation;

namespace DravoLio.Views.Pojo.ProjectExplorer
{
    /// <summary>
    /// 工作区文件pojo
    /// </summary>
    public class WebpagePojo : ProjectPojo
    {
        private string _type;
        private string _absPath;
        private string _relPath;

        public WebpagePojo()
        {
            // The menu item passes this node, so DeleteCommand knows which webpage to remove.
            this._nodeType = ProjectNodeType.Webpage;
            //右键菜单
            RadGlyph rgDelete = new RadGlyph();
            // The delete glyph uses the TelerikWebUI font, not fontello, so its code must come
            // from that font.
            rgDelete.Glyph = GetGlyph("&#xe10c;");
            rgDelete.Font = "TelerikWebUI";
            RadMenuItem delete = new RadMenuItem
            {
                Header = _("删除记录"),
                Command = ProjectExplorerViewModel.DeleteCommand,
                CommandParameter = this,
                Icon = rgDelete
            };
            _contextMenu = new RadContextMenu();
            _contextMenu.Items.Add(delete);
        }

        public string Type
        {
            set
            {
                // Setters store and notify only when the string differs by value; assigning an
                // equal value does nothing.
                if (_type != value)
                {
                    _type = value;
                    OnPropertyChanged("Type");
                }
            }
            get
            {
                return _type;
            }
        }

        public string AbsPath
        {
            set
            {
                if (_absPath != value)
                {
                    _absPath = value;
                    OnPropertyChanged("AbsPath");
                }
            }
            get
            {
                return _absPath;
            }
        }

        public string RelPath
        {
            set
            {
                if (_relPath != value)
                {
                    _relPath = value;
                    OnPropertyChanged("RelPath");
                }
            }
            get
            {
                return _relPath;
            }
        }

        public string ToolTip
        {
            get
            {
                // Computed anew on each read from the current paths; no PropertyChanged is raised
                // for ToolTip when AbsPath or RelPath change.
                string path = LinqToXmlHelper.GetFileFullPath(AbsPath, RelPath);
                return $"{_("创建时间: ")}{CreateTime}{Environment.NewLine}{_("更新时间: ")}{ModifyTime}{Environment.NewLine}{_("文件路径: ")}{path}";
            }
        }
    }
}
