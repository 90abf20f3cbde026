/*
 * Table node that holds a type, absolute and relative paths, and a string-to-string parameter map,
 * all as notifying properties. Its one-item menu deletes the record through the shared
 * DeleteCommand. ToolTip joins the creation time, the update time and a full path that
 * LinqToXmlHelper computes from AbsPath and RelPath each time it is read.
 */
using DravoLio.Utilities.Helpers;
using DravoLio.ViewModels;
using System;
using System.Collections.Generic;
using Telerik.Windows.Controls;
using static NGettext.Wpf.Translation;

namespace DravoLio.Views.Pojo.ProjectExplorer
{
    public class TablePojo : ProjectPojo
    {
        /// <summary>
        /// Null until ParamMap is assigned; the constructor does not create a dictionary.
        /// </summary>
        private Dictionary<string, string> _paramMap;

        private string _type;
        private string _absPath;
        private string _relPath;

        public TablePojo()
        {
            this._nodeType = ProjectNodeType.Table;
            //右键菜单
            RadGlyph rgDelete = new RadGlyph();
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
            // Delete record is the only menu entry; tables get no Rename or Copy here.
            _contextMenu.Items.Add(delete);
        }

        public string Type
        {
            set
            {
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

        /// <summary>
        /// 额外的参数字典，如start_time
        /// </summary>
        public Dictionary<string, string> ParamMap
        {
            set
            {
                // This compares references, so adding or changing keys in the current dictionary
                // raises nothing; assign a new dictionary to notify.
                if (_paramMap != value)
                {
                    _paramMap = value;
                    OnPropertyChanged("ParamMap");
                }
            }
            get
            {
                return _paramMap;
            }
        }

        public string ToolTip
        {
            get
            {
                // Recomputed on every read, so it reflects the current AbsPath and RelPath.
                // Changing those raises no ToolTip notification, so a bound tooltip refreshes only
                // when it is read again.
                string path = LinqToXmlHelper.GetFileFullPath(AbsPath, RelPath);
                return $"{_("创建时间: ")}{CreateTime}{Environment.NewLine}{_("更新时间: ")}{ModifyTime}{Environment.NewLine}{_("文件路径: ")}{path}";
            }
        }
    }
}
