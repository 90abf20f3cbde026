namespace DravoLio.Utilities.Commons
{
    /// <summary>
    /// Regex patterns for workflow files.
    /// </summary>
    public class RegexConstants
    {
        /// <summary>
        /// 在工作流页面，左侧面板 “扩展” -> “管理扩展” 面板 -> “搜索本地工作目录下的ctl和mod文件”这一功能，用到的正则表达式
        /// </summary>
        public const string MatchModelFileNameInStr = "\\b\\w+?\\.(ctl|mod)";


        /// <summary>
        /// 在MaS Studio工作流中，工作流文件中，自动补全数据文件（.csv）
        /// </summary>
        public const string AUTO_OPEN_DATA_FILE_PATTERN = @"((?<=\$DATA\s+\').+?(?=\')|(?<=\$DATA\s+\"").+?(?=\"")|(?<=\$DATA\s+)\b[\w\.]+\b)";

        /// <summary>
        /// RALRATIA DravoLio 中操作PLOT画图的工作流，获取数据集文件名的正则表达式。
        /// 一开始该正则是 "(?<=\s*SDTAB) *\d*%\b.*$"，可以匹配各种文件名。为了兼容较早版本的画图用工作流，
        /// 我改成遍历来处理，先上一段的FILE=位置，看是否存在数据文件，不存在则按正常处理
        /// </summary>
        public const string PLOT_DATA_PATTERN = @"(?<=\$TABLE[\s\S\n]+?FILE *= *)SDTAB.*";

        /// <summary>
        /// RALRATIA DravoLio 工作流1-23gof的话需要加一行GOF规定项
        /// </summary>
        public const string PLOT_ADD_GOF_PATTERN = @";; *\$PLOT GOF.+";
        
        /// <summary>
        /// RALRATIA DravoLio 工作流3-1Individual Obs-Pred CWRES/NPDE的话需要加一行GOF规定项
        /// </summary>
        public const string PLOT_ADD_INDFIT_PATTERN = @";; *\$PLOT INDIVIDUAL.+";

        /// <summary>
        /// RALRATIA DravoLio 工作流4-10ECorrelation Matrix的话需要加一行GOF规定项
        /// </summary>
        public const string PLOT_ADD_CORR_PATTERN = @";; *\$PLOT CORR.+";
    }
}
