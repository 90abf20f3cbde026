namespace DravoLio.Managers.Services
{
    /// <summary>
    /// 工作区大小管理服务
    /// </summary>
    public interface IWorkAreaSizeManagerService
    {
        /// <summary>
        /// 注册一列工作区
        /// </summary>
        /// <param name="key">工作区列关键字</param>
        /// <returns></returns>
        bool RegistWorkAreasColumn(string key);

        /// <summary>
        /// 注销一列工作区
        /// </summary>
        /// <param name="key">工作区列关键字</param>
        /// <returns></returns>
        bool UnregistWorkAreasColumn(string key);

        /// <summary>
        /// 创建信息到指定工作区
        /// </summary>
        /// <param name="infoKey">信息关键字</param>
        /// <param name="areaKey">工作区关键字</param>
        /// <param name="defaultState">默认状态</param>
        /// <returns></returns>
        bool CreateInfoToWorkArea(string infoKey, string areaKey, WorkAreaSizeState defaultState = WorkAreaSizeState.Normal);

        /// <summary>
        /// 获取限制大小信息
        /// </summary>
        /// <param name="infoKey">信息关键字</param>
        /// <returns></returns>
        WorkAreaSizeInfo GetSizeInfo(string infoKey);

        /// <summary>
        /// 重置限制高度
        /// </summary>
        /// <param name="maxHeight">最大高度</param>
        void ResetLimitedHeight(double maxHeight);

        /// <summary>
        /// 切换大小状态
        /// </summary>
        /// <param name="infoKey">信息关键字</param>
        void ChangeSizeState(string infoKey);
    }
}
