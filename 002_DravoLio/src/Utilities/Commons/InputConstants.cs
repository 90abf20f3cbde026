/*
 * Holds the string key of the input panel group and the extensions for fit, CSV and xlsx data
 * files. Each extension keeps its leading dot, so callers append it straight to a base name with
 * no separator.
 */
namespace DravoLio.Utilities.Commons
{
    public class InputConstants
    {

        /// <summary>
        /// MaS中工作区右侧/下侧输入面板的Group
        /// </summary>
        public const string WORKAREA_INPUT_KEY = "InputGroupArea";

        /// <summary>
        /// FIT文件名，实际生成文件名psnName+<FIT文件名suffix>，比如bosentan.1.fit
        /// </summary>
        public const string NM_FIT_SUFFIX = ".fit";

        /// <summary>
        /// CSV数据文件名，实际生成文件名psnName+<CSV输出文件名suffix>，比如bosentan.1.csv
        /// </summary>
        public const string NM_CSV_SUFFIX = ".csv";
        /// <summary>
        /// xlsx数据文件名
        /// </summary>
        public const string NM_XLSX_SUFFIX = ".xlsx";
    }
}
