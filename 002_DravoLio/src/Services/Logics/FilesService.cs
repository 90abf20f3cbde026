/*
 * Supplies small pieces of data for file views. It builds a list of output-type choices with
 * translated labels. It fetches bootstrap results from the local background service over XML-RPC.
 * It also reads the subject and dependent-variable column names from a model file's $INPUT record.
 * Each method works on its arguments alone, apart from the process proxy, whose Url is set just
 * before the bootstrap call.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CookComputing.XmlRpc;
using NGettext.Wpf;
using NLog;

using DravoLio.Managers;
using DravoLio.Utilities.Handlers;
using DravoLio.Utilities.Helpers;

namespace DravoLio.Services.Logics
{
    public class FilesService : IFilesService
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        public FilesService()
        {
        }

        /// <summary>
        /// Each entry is a one-key dictionary that maps an internal key to its translated label.
        /// Prediction is added first, so the list order is prediction, simplified, complete.
        /// </summary>
        public ObservableCollection<Dictionary<string, string>> InitLstDic()
        {
            var sourceType = new ObservableCollection<Dictionary<string, string>>();
            var simple = new Dictionary<string, string> { { "simplified", Translation._("精简输出") } };
            var complete = new Dictionary<string, string> { { "complete", Translation._("完整输出") } };
            var prediction = new Dictionary<string, string> { { "prediction", Translation._("参数估计") } };

            sourceType.Add(prediction);
            sourceType.Add(simple);
            sourceType.Add(complete);

            return sourceType;
        }

        /// <summary>
        /// Asks the /psn-process endpoint for the bootstrap results in resultDirectory, passing the
        /// expected bootstrap_results.html path. Path parts are joined with a backslash.
        /// </summary>
        public XmlRpcStruct PsnBootstrapResult(string resultDirectory)
        {
            XmlRpcStruct result = null;
            try
            {
                string bootstrapResultHtmlPath = resultDirectory + "\\bootstrap_results.html";
                string bootstrapResultCsvPath = resultDirectory + "\\bootstrap_results.csv";
                var proxy = XmlRpcHandler.GetPsNProcessPProxy();
                // The Url is set on every call, because the proxy returned by the handler points
                // nowhere specific until then.
                proxy.Url = BackgroundServiceManager.GetUrl("/psn-process");
                result = proxy.PsnBootstrapResultHandler(resultDirectory, bootstrapResultHtmlPath);
            }
            catch (XmlRpcException ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Returns at most two entries, ID and DV, each added only when its pattern matches; an
        /// empty map means neither name was found.
        /// </summary>
        public Dictionary<string, string> GetParamsMap(string modelFileContent)
        {
            var map = new Dictionary<string, string>();
            // Takes the word written directly before =ID after $INPUT; for example, $INPUT SUBJ=ID
            // TIME DV gives SUBJ. With default regex options, .+ does not cross a line break, so
            // the name must be on the $INPUT line.
            string pattern = @"(?<=\$INPUT.+)\w+(?==ID)";

            if (RegexHelper.IsMatch(modelFileContent, pattern))
            {
                string subjTag = RegexHelper.GetMatchValue(modelFileContent, pattern);
                map.Add("ID", subjTag);
            }

            // DV may be bound either way round: $INPUT ID CONC=DV gives CONC through the first
            // branch, and $INPUT ID DV=CONC gives CONC through the second.
            pattern = @"(?<=\$INPUT.+)(\w+(?==DV)|(?<=DV=)\w+)";
            if (RegexHelper.IsMatch(modelFileContent, pattern))
            {
                string dvTag = RegexHelper.GetMatchValue(modelFileContent, pattern);
                map.Add("DV", dvTag);
            }

            return map;
        }
    }
}
