/*
 * Turns an XML result file into an HTML page through an XSLT stylesheet and writes the page to the
 * output temp directory under the stylesheet's base name. It then turns escaped angle brackets and
 * ampersands back into characters and points the page's stylesheet link at the current theme's
 * CSS. The async wrapper runs this conversion on a thread-pool task and returns the written path.
 * A separate method only ensures the update info directory exists.
 */
using DravoLio.Managers;
using DravoLio.Utilities.Commons;
using NLog;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using HtmlAgilityPack;
using System.Windows;
using Telerik.Windows.Controls;

namespace DravoLio.Helpers
{
    public static class HtmlHelper
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 转换XML to HTML
        /// </summary>
        /// <param name="sXmlPath"></param>
        /// <param name="sXslPath"></param>
        /// <returns></returns>
        public static string XmlTransToHtml(string sXmlPath, string sXslPath)
        {
            XPathDocument myXPathDoc = null;
            // The name is taken after the last backslash, and its last four characters are
            // replaced by "html". For example, "C:\t\report.xslt" gives "report.html".
            string fileName = sXslPath.Split('\\')[sXslPath.Split('\\').Length - 1];
            string tempHtml = Common.OutputTempDirectory + fileName.Substring(0, fileName.Length - 4) + "html";
            DirectoryInfo obirDir = new DirectoryInfo(Common.OutputTempDirectory);
            if (!obirDir.Exists)
                obirDir.Create();

            if (!File.Exists(tempHtml))
            {
                //创建文件
                File.Create(tempHtml).Close();
            }

            //采用绝对路径尝试
            try
            {
                // DTDs are parsed, while the null resolver keeps external resources from being
                // loaded.
                using (XmlReader xmlReader = XmlReader.Create(sXmlPath, new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse, XmlResolver = null }))
                {
                    myXPathDoc = new XPathDocument(xmlReader);
                }
                XslCompiledTransform myXslTran = new XslCompiledTransform();
                myXslTran.Load(sXslPath);
                XmlTextWriter myWriter = new XmlTextWriter(tempHtml, new System.Text.UTF8Encoding(false));
                myXslTran.Transform(myXPathDoc, null, myWriter);
                myWriter.Close();
            }
            catch (Exception e)
            {
                _logger.Error(e.Message);
                // Any failure while reading, loading the stylesheet or transforming is logged, and
                // the method returns an empty string instead of throwing.
                return "";
            }

            #region 修复path无法现实结果
            WebClient wc = new WebClient();
            // The file is read back as bytes and decoded as UTF-8, matching the encoding the
            // writer used.
            byte[] bHtml = wc.DownloadData(tempHtml);
            string sHtml = Encoding.GetEncoding("UTF-8").GetString(bHtml);

            //将样式中的部分符号进行转换
            sHtml = sHtml.Replace("&gt;", ">");
            sHtml = sHtml.Replace("&lt;", "<");
            // "&amp;" is replaced last, so "&amp;lt;" ends as "&lt;" and not "<".
            sHtml = sHtml.Replace("&amp;", "&");

            var doc = new HtmlDocument();
            doc.LoadHtml(sHtml);
            var theme = EnvironmentManager.DravolioEnvironment.CurrrentTheme.ToString();
            // The page needs a link whose href is exactly "style.css". Otherwise this line throws,
            // and nothing in this method catches it. A match becomes BaseDirectory +
            // "Views\Web\Output\Css\<theme>\style.css".
            doc.DocumentNode.SelectSingleNode("//link[@href='style.css']").Attributes["href"].Value =
            AppDomain.CurrentDomain.BaseDirectory + "Views\\Web\\Output\\Css\\" + theme + "\\style.css";

            doc.Save(tempHtml);
            #endregion
            return tempHtml;
        }

        /// <summary>
        /// 创建异步任务，异步解析html结果文件
        /// </summary>
        public async static Task<string> AsnycParseLstResultFile(string inputFilePath, string templateFilePath)
        {
            string outputFilePath = null;
            try
            {
                // Awaiting rethrows whatever the task threw. Only ArgumentNullException is caught,
                // which leaves the result null, and any other exception reaches the caller.
                await Task.Run(() =>
                {
                    outputFilePath = XmlTransToHtml(inputFilePath, templateFilePath);
                });
            }
            catch (ArgumentNullException e)
            {
                _logger.Error(e.Message);
            }
            return outputFilePath;
        }

        public static void DownloadUpdateHtml()
        {
            WebClient web = new WebClient();
            string path = Common.UpdateInfoDirectory;
            DirectoryInfo dic = new DirectoryInfo(path);
            // The directory is created only when it is missing.
            if (!dic.Exists)
                Directory.CreateDirectory(path);
        }
    }
}
