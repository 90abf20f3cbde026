using CookComputing.XmlRpc;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Handlers;
using NLog;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace DravoLio.Utilities.Helpers
{
    /// <summary>
    /// Reads the column descriptions of a dataset stored in the project from the backend's data
    /// configuration ("/utils" load_config).
    /// </summary>
    public class DataInfoHelper
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returns one entry per column, in the order the backend lists them. When the dataset
        /// cannot be read, throwMessage holds the reason and the list is empty.
        /// </summary>
        public static List<DataInfo> GetDataInfosByDataId(string zipPath, string dataId, ref string throwMessage)
        {
            List<DataInfo> dataInfos = new List<DataInfo>();
            try
            {
                var utilsProxy = XmlRpcHandler.GetUtilsProxy();
                utilsProxy.Url = "http://127.0.0.1:" + Common.EbtPort + "/utils";
                XmlRpcStruct rpcStruct = utilsProxy.LoadDataConfig(zipPath, dataId);
                if (!XmlRpcHandler.ValidateXmlRpcResult(rpcStruct))
                {
                    // The backend's message is keyed by culture with underscores, e.g. "zh_CN".
                    Hashtable message = rpcStruct == null ? null : rpcStruct["message"] as Hashtable;
                    throwMessage = message == null ? null : message[Thread.CurrentThread.CurrentUICulture.Name.Replace("-", "_")] as string;
                    if (string.IsNullOrEmpty(throwMessage))
                    {
                        throwMessage = "Fail to validate XmlRpcResult";
                    }
                    return dataInfos;
                }
                foreach (DictionaryEntry pair in (Hashtable)rpcStruct["columns"])
                {
                    Hashtable column = (Hashtable)pair.Value;
                    DataInfo dataInfo = new DataInfo();
                    dataInfo.Name = column["name"].ToString();
                    dataInfo.Dtype = column["dtype"].ToString();
                    dataInfo.Unit = column["unit"].ToString();
                    dataInfos.Add(dataInfo);
                }
            }
            catch (Exception e)
            {
                _logger.Error(e.Message);
                throwMessage = e.Message;
            }
            return dataInfos;
        }
    }
}
