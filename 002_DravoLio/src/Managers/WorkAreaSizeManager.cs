/*
 * Tracks the size state of stacked work areas grouped into named columns. WorkAreaSizeManager
 * keeps, per column key, a list of WorkAreaSizeInfo items and one LimitedSizeInfo shared by all
 * items of that column. Setting SizeState on an item reshapes its siblings through the shared
 * list: maximizing one minimizes the others, restoring one restores the rest, and minimizing is
 * refused when no sibling is left unminimized. ResetLimitedHeight recomputes each column's height
 * limit from the available height and pushes it to Max and Normal items.
 */
using DravoLio.Managers.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DravoLio.Managers
{
    /// <summary>
    /// 显示状态
    /// </summary>
    public enum WorkAreaSizeState
    {
        /// <summary>
        /// 最大化
        /// </summary>
        [Description("最大化")]
        Max,
        /// <summary>
        /// 正常化
        /// </summary>
        [Description("正常")]
        Normal,
        /// <summary>
        /// 最小化
        /// </summary>
        [Description("最小化")]
        Min,
    }

    /// <summary>
    /// 限制的大小
    /// </summary>
    public class LimitedSizeInfo
    {
        /// <summary>
        /// A column starts with a 28-unit minimum and a NaN maximum, which stays NaN until
        /// ResetLimitedHeight or another caller sets a value.
        /// </summary>
        public LimitedSizeInfo()
        {
            MinHeight = 28;
            MaxHeight = double.NaN;
        }

        public double MinHeight { get; set; }
        public double MaxHeight { get; set; }
    }

    /// <summary>
    /// 工作区显示信息
    /// </summary>
    public class WorkAreaSizeInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by reference with the siblings and the manager, so a state change here walks
        /// every item in the column.
        /// </summary>
        private List<WorkAreaSizeInfo> _parentList;
        /// <summary>
        /// Heights are copied from these shared limits on each state change; a stored height of
        /// zero also falls back to them when read.
        /// </summary>
        private LimitedSizeInfo _limitedSizeInfo;

        private WorkAreaSizeState _sizeState;
        private double _maxHeight;
        private double _minHeight;

        /// <summary>
        /// 属性变更事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 发起属性变更事件
        /// </summary>
        /// <param name="propName">属性</param>
        protected virtual void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="key"></param>
        /// <param name="parentList"></param>
        public WorkAreaSizeInfo(string key, List<WorkAreaSizeInfo> parentList, LimitedSizeInfo limitedSizeInfo)
        {
            Key = key;
            _parentList = parentList;
            _limitedSizeInfo = limitedSizeInfo;
            // The field is set directly so the shared column is left untouched, and the column
            // limits are loaded into the heights.
            _sizeState = WorkAreaSizeState.Normal;
            // While the column maximum is still NaN this stores NaN; since NaN never equals
            // itself, every later NaN assignment passes the inequality check and raises the change
            // event.
            MaxHeight = _limitedSizeInfo.MaxHeight;
            MinHeight = _limitedSizeInfo.MinHeight;
        }

        /// <summary>
        /// 关键字
        /// </summary>
        public string Key { get; private set; }

        /// <summary>
        /// 显示状态
        /// </summary>
        public WorkAreaSizeState SizeState
        {
            get { return _sizeState; }
            set
            {
                // The helper, not this setter, stores the new state, and the event below is raised
                // after it runs even if MinWorkAreaSize leaves the state as it was.
                if (_sizeState != value)
                {
                    switch (value)
                    {
                        case WorkAreaSizeState.Max:
                            MaxWorkAreaSize();
                            break;
                        case WorkAreaSizeState.Normal:
                            RestoreWorkAreaSize();
                            break;
                        case WorkAreaSizeState.Min:
                            MinWorkAreaSize();
                            break;
                    }
                    OnPropertyChanged("SizeState");
                }
            }
        }

        /// <summary>
        /// 最大高度
        /// </summary>
        public double MaxHeight
        {
            get
            {
                // Zero counts as unset and is replaced from the column limits on read; NaN is not
                // zero, so it is returned as is.
                if (_maxHeight == 0)
                {
                    _maxHeight = _limitedSizeInfo.MaxHeight;
                }
                return _maxHeight;
            }
            set
            {
                if (_maxHeight != value)
                {
                    _maxHeight = value;
                    OnPropertyChanged("MaxHeight");
                }
            }
        }

        /// <summary>
        /// 最小高度
        /// </summary>
        public double MinHeight
        {
            get
            {
                if (_minHeight == 0)
                {
                    _minHeight = _limitedSizeInfo.MinHeight;
                }
                return _minHeight;
            }
            set
            {
                if (_minHeight != value)
                {
                    _minHeight = value;
                    OnPropertyChanged("MinHeight");
                }
            }
        }

        #region private method

        /// <summary>
        /// 恢复工作区
        /// </summary>
        private void RestoreWorkAreaSize()
        {
            if (SizeState == WorkAreaSizeState.Normal)
            {
                return;
            }

            // Stored before the loop so that each sibling's own restore, which walks this list
            // again, finds this item already Normal and leaves it alone, ending the recursion.
            _sizeState = WorkAreaSizeState.Normal;

            foreach (var item in _parentList)
            {
                if (item != this)
                {
                    if (item.SizeState != WorkAreaSizeState.Normal)
                    {
                        item.SizeState = WorkAreaSizeState.Normal;
                    }
                }
            }

            // With a column maximum of 536 and minimum of 28, a Normal item may size between 28
            // and 536.
            MaxHeight = _limitedSizeInfo.MaxHeight;
            MinHeight = _limitedSizeInfo.MinHeight;
        }

        /// <summary>
        /// 最大化工作区
        /// </summary>
        private void MaxWorkAreaSize()
        {
            if (SizeState == WorkAreaSizeState.Max)
            {
                return;
            }

            // Stored first so that each sibling, checking in MinWorkAreaSize for any item not
            // minimized, finds this one and agrees to minimize.
            _sizeState = WorkAreaSizeState.Max;

            foreach (var item in _parentList)
            {
                if (item != this)
                {
                    item.SizeState = WorkAreaSizeState.Min;
                }
            }

            MaxHeight = _limitedSizeInfo.MaxHeight;
            // Both bounds equal the column maximum, pinning the height; with a column maximum of
            // 536 the item is fixed at 536.
            MinHeight = _limitedSizeInfo.MaxHeight;
        }

        /// <summary>
        /// 最小化工作区
        /// </summary>
        private void MinWorkAreaSize()
        {
            // Becomes true only if some other item is not Min; with no siblings or all siblings
            // Min the item keeps its state and heights, so the last unminimized item cannot be
            // minimized.
            bool flag = false;

            foreach (var item in _parentList)
            {
                if (item != this)
                {
                    if (item.SizeState != WorkAreaSizeState.Min)
                    {
                        flag = true;
                    }
                }
            }

            if (flag)
            {
                _sizeState = WorkAreaSizeState.Min;

                MaxHeight = _limitedSizeInfo.MinHeight;
                MinHeight = _limitedSizeInfo.MinHeight;
            }
        }
        #endregion
    }

    /// <summary>
    /// 工作区大小管理
    /// </summary>
    public class WorkAreaSizeManager : IWorkAreaSizeManagerService
    {
        /// <summary>
        /// 工作区列
        /// </summary>
        private Dictionary<string, List<WorkAreaSizeInfo>> _workAreasColumns;
        /// <summary>
        /// 工作区列对应的限制高度信息
        /// </summary>
        private Dictionary<string, LimitedSizeInfo> _workAreasColumnLimitedSizeInfos;

        /// <summary>
        /// 构造函数
        /// </summary>
        public WorkAreaSizeManager()
        {
            _workAreasColumns = new Dictionary<string, List<WorkAreaSizeInfo>>();
            _workAreasColumnLimitedSizeInfos = new Dictionary<string, LimitedSizeInfo>();
        }

        /// <summary>
        /// 注册一列工作区
        /// </summary>
        /// <param name="key">工作区关键字</param>
        /// <returns></returns>
        public bool RegistWorkAreasColumn(string key)
        {
            // Null, empty or already registered keys are rejected; a new column gets no items and
            // its own LimitedSizeInfo.
            if (string.IsNullOrEmpty(key)
                || _workAreasColumns.Keys.Contains(key))
            {
                return false;
            }

            _workAreasColumns.Add(key, new List<WorkAreaSizeInfo>());
            _workAreasColumnLimitedSizeInfos.Add(key, new LimitedSizeInfo());

            return true;
        }

        /// <summary>
        /// 注销一列工作区
        /// </summary>
        /// <param name="key">工作区关键字</param>
        /// <returns></returns>
        public bool UnregistWorkAreasColumn(string key)
        {
            if (string.IsNullOrEmpty(key)
                || !_workAreasColumns.Keys.Contains(key))
            {
                return false;
            }

            // Only the manager's references go; WorkAreaSizeInfo objects already handed out keep
            // their column list and limits.
            _workAreasColumns.Remove(key);
            _workAreasColumnLimitedSizeInfos.Remove(key);

            return true;
        }

        /// <summary>
        /// 创建信息到指定工作区
        /// </summary>
        /// <param name="infoKey">信息关键字</param>
        /// <param name="areaKey">工作区关键字</param>
        /// <returns></returns>
        public bool CreateInfoToWorkArea(string infoKey, string areaKey, WorkAreaSizeState defaultState = WorkAreaSizeState.Normal)
        {
            // Info keys are checked only within this column, so the same key in another column is
            // accepted.
            if (string.IsNullOrEmpty(infoKey)
                || string.IsNullOrEmpty(areaKey)
                || !_workAreasColumns.Keys.Contains(areaKey))
            {
                return false;
            }

            foreach (var item in _workAreasColumns[areaKey])
            {
                if (item.Key == infoKey)
                {
                    return false;
                }
            }

            var workAreaSizeInfo = new WorkAreaSizeInfo(infoKey, _workAreasColumns[areaKey], _workAreasColumnLimitedSizeInfos[areaKey]);
            // Added before the state is set: if a lone existing item is told to minimize because
            // the new one is Max, it must find the new item in the list, or it refuses.
            _workAreasColumns[areaKey].Add(workAreaSizeInfo);
            workAreaSizeInfo.SizeState = defaultState;

            return true;
        }

        /// <summary>
        /// 获取限制大小信息
        /// </summary>
        /// <param name="infoKey">信息关键字</param>
        /// <returns></returns>
        public WorkAreaSizeInfo GetSizeInfo(string infoKey)
        {
            if (string.IsNullOrEmpty(infoKey))
            {
                return null;
            }

            // Returns the first match in dictionary enumeration order, so a key used in two
            // columns resolves to whichever column comes first.
            foreach (var item in _workAreasColumns)
            {
                foreach (var info in item.Value)
                {
                    if (info.Key == infoKey)
                    {
                        return info;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 重置限制高度
        /// </summary>
        /// <param name="maxHeight">最大高度</param>
        public void ResetLimitedHeight(double maxHeight)
        {
            if (maxHeight <= 0) return;

            foreach (var item in _workAreasColumns)
            {
                var count = item.Value.Count;
                var limitedInfo = _workAreasColumnLimitedSizeInfos[item.Key];
                // Leaves room for each other item at the minimum plus 4: maxHeight 600, three
                // items and minimum 28 give 600 - 2 * 32 = 536; an empty column gets 632 and has
                // no items to update.
                var colMaxHeight = maxHeight - (count - 1) * (limitedInfo.MinHeight + 4);

                limitedInfo.MaxHeight = colMaxHeight;

                foreach (var info in item.Value)
                {
                    // Max items are pinned at the new height, Normal items get only the new
                    // ceiling, and Min items keep the column minimum.
                    if (info.SizeState == WorkAreaSizeState.Max)
                    {
                        info.MinHeight = colMaxHeight;
                        info.MaxHeight = colMaxHeight;
                    }
                    if (info.SizeState == WorkAreaSizeState.Normal)
                    {
                        info.MaxHeight = colMaxHeight;
                    }                  
                }
            }
        }

        /// <summary>
        /// 切换大小状态
        /// </summary>
        /// <param name="infoKey">信息关键字</param>
        public void ChangeSizeState(string infoKey)
        {
            var info = GetSizeInfo(infoKey);

            if (info != null)
            {
                // Max goes back to Normal, while Normal and Min both go to Max, which minimizes
                // the siblings; an unknown key does nothing.
                switch (info.SizeState)
                {
                    case WorkAreaSizeState.Max:
                        info.SizeState = WorkAreaSizeState.Normal;
                        break;
                    case WorkAreaSizeState.Normal:
                        info.SizeState = WorkAreaSizeState.Max;
                        break;
                    case WorkAreaSizeState.Min:
                        info.SizeState = WorkAreaSizeState.Max;
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
