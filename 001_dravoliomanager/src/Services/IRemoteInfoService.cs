namespace dravolio_manager.Services
{
    /// <summary>
    /// Every method makes a blocking HTTP call in RemoteInfoService. GetUserAgreement returns the
    /// extracted agreement text, not JSON.
    /// </summary>
    interface IRemoteInfoService
    {
        /// <summary>
        /// 从远程拉取版本信息
        /// </summary>
        /// <returns></returns>
        string GetRemoteVersionInfoJson();

        /// <summary>
        /// 从远程拉取模块信息
        /// </summary>
        /// <returns></returns>
        string GetModulesInfoJson();

        /// <summary>
        /// 从远程拉取更新信息
        /// </summary>
        /// <returns></returns>
        string GetUpdateInfoJson(string[] modules);

        /// <summary>
        /// 从远程拉取用户协议
        /// </summary>
        /// <returns></returns>
        string GetUserAgreement();
    }
}
