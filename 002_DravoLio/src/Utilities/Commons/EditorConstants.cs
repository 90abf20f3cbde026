namespace DravoLio.Utilities.Commons
{
    /// <summary>
    /// Editor group key and editable file suffixes.
    /// </summary>
    public class EditorConstants
    {
        /// <summary>
        /// MaS中工作区的Editor组的名称
        /// </summary>
        public const string WORKAREA_EDITOR_KEY = "EditorGroupArea";

        /// <summary>
        /// 控制文件文件名后缀名
        /// </summary>
        public const string NM_CTL_SUFFIX = ".ctl";

        /// <summary>
        /// 模型文件文件名后缀名
        /// </summary>
        public const string NM_MOD_SUFFIX = ".mod";

        /// <summary>
        /// 脚本文件文件名后缀名
        /// </summary>
        public const string NM_R_SUFFIX = ".r";

        /// <summary>
        /// MaS的工作流数据信息配置（json格式）
        /// </summary>
        public const string DRAVOLIO_JSON = ".masjson";
    }
}
