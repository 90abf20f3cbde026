/*
 * Holds the extensions for XML and LST output files and the output panel group key. As with the
 * input extensions, each suffix carries its leading dot and appends directly to a base name.
 */
namespace DravoLio.Utilities.Commons
{
    public class OutputConstants
    {
        /// <summary>
        /// XML输出文件名，实际生成文件名<XML输出文件名prefix>+psnName+<XML输出文件名suffix>，一般就是outputs.{psnName}.xml
        /// </summary>
        public const string NM_XML_SUFFIX = ".xml";

        /// <summary>
        /// LST输出文件名，实际生成文件名psnName+<LST输出文件名suffix>，比如bosentan.1.lst
        /// </summary>
        public const string NM_LST_SUFFIX = ".lst";

        /// <summary>
        /// MaS中工作区右侧/下侧输出面板的Group
        /// </summary>
        public const string WORKAREA_OUTPUT_KEY = "OutputGroupArea";

    }
}
