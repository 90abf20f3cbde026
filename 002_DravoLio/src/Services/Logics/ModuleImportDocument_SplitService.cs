/*
 * Runs a data-split workflow against the local XML-RPC backend on Common.EbtPort. The dict_data
 * section of the workflow JSON is converted to XmlRpcStruct and validated at /data-process. It is
 * then pushed to the per-workflow object at /env/{workflowId}, or that object is created as a
 * split object when the update reports NOT FOUND. After that the data is processed, and the result
 * can be requested for writing to a file. The two proxies are shared by all calls on an instance,
 * and each call rewrites a proxy Url before use.
 */
using System;
using System.Collections;
using System.Threading;

using CookComputing.XmlRpc;

using Newtonsoft.Json.Linq;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Helpers;
using DravoLio.Utilities.Handlers;

namespace DravoLio.Services.Logics
{
    public class ModuleImportDocument_SplitService : IModuleImportDocument_SplitService
    {
        private const string FaileToValidateXmlRpcResult = "Fail to validate XmlRpcResult";

        private XmlRpcHandler.IModuleImporterXmlRpcProxy _moduleProxy
            = XmlRpcHandler.GetModuleImporterProxy();
        private XmlRpcHandler.IProxyManagerXmlRpcProxy _proxy
            = XmlRpcHandler.GetProxyManagerProxy();

        /// <summary>
        /// Returns the raw validation reply; the public overload interprets success and message.
        /// </summary>
        private XmlRpcStruct ValidateModelData(string path_masproj, XmlRpcStruct dict_data)
        {
            _proxy.Url = "http://{0}:{1}/data-process".F("127.0.0.1", Common.EbtPort);
            return _proxy.ValidateSplitModelData(path_masproj, dict_data);
        }

        /// <summary>
        /// Throws with the message NOT FOUND when no object exists for workflowId yet, which
        /// MakeModel turns into a creation.
        /// </summary>
        private XmlRpcStruct Update(
            string path_masproj,
            XmlRpcStruct dict_data, 
            string workflowId)
        {
            _moduleProxy.Url = "http://{0}:{1}/env/{2}".F("127.0.0.1", Common.EbtPort, workflowId);
            return _moduleProxy.UpdateSplit(path_masproj, dict_data);
        }

        /// <summary>
        /// Registers a new backend object at /env under workflowId, passing api_name through as
        /// given; MakeModel uses split and ignores the returned string.
        /// </summary>
        private string Create_obj(string api_name,
            string workflowId,
            string path_masproj,
            XmlRpcStruct dict_data)
        {
            _proxy.Url = "http://{0}:{1}/env".F("127.0.0.1", Common.EbtPort);
            return _proxy.Create_split_obj(api_name,
                                           workflowId,
                                           path_masproj,
                                           dict_data);
        }

        /// <summary>
        /// Works on data already held by the workflow's object, so it must follow Update or
        /// Create_obj.
        /// </summary>
        private XmlRpcStruct ProcessSplitData(string workflowId)
        {
            _moduleProxy.Url = "http://{0}:{1}/env/{2}".F("127.0.0.1", Common.EbtPort, workflowId);
            return _moduleProxy.ProcessSplitData();
        }

        /// <summary>
        /// Updates or creates the split object for workflowId, then processes it. Returns false
        /// with a message when either reply fails the shape check, and rethrows exceptions other
        /// than NOT FOUND.
        /// </summary>
        public bool MakeModel(string projectPath,
            JObject workflowData,
            string workflowId,
            ref string failMessage)
        {
            string model_name = Common.ModuleHashDic[workflowData["model_code"].ToString()];
            XmlRpcStruct dict_data = new XmlRpcStruct();
            JsonHelper.JObjectToXmlRpcStruct((JObject)workflowData["dict_data"], dict_data);
            XmlRpcStruct result;
            try
            {
                result = Update(projectPath, dict_data, workflowId);
                if (!XmlRpcHandler.ValidateXmlRpcResult(result))
                {
                    failMessage = FaileToValidateXmlRpcResult;
                    return false;
                }
            }
            catch (Exception ex)
            {
                if (ex.Message == "NOT FOUND")
                {
                    Create_obj("split",
                               workflowId,
                               projectPath,
                               dict_data);
                }
                else
                {
                    throw ex;
                }
            }
            // Runs whether the object was updated or just created; the creation reply is not
            // checked.
            result = ProcessSplitData(workflowId);
            if (!XmlRpcHandler.ValidateXmlRpcResult(result))
            {
                // Reads message as XmlRpcStruct, while ValidateModelData casts it to Hashtable;
                // this message is read from a reply that failed the shape check.
                XmlRpcStruct message = result["message"] as XmlRpcStruct;
                // Culture names become underscore keys, so en-US reads en_US. When message is not
                // an XmlRpcStruct, the generic constant is used instead.
                failMessage = message != null
                    ? (string)message[Thread.CurrentThread.CurrentUICulture.Name.Replace("-", "_")]
                    : FaileToValidateXmlRpcResult;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the raw reply from the workflow's object for the split result; tmp_dir,
        /// file_uuid and cell_farmat are passed through unchanged.
        /// </summary>
        public XmlRpcStruct SplitResultToFile(string tmp_dir, 
            string path_masproj, 
            string file_uuid, 
            string cell_farmat, 
            string workflowId)
        {
            _moduleProxy.Url = "http://{0}:{1}/env/{2}".F("127.0.0.1", Common.EbtPort, workflowId);
            return _moduleProxy.SpliteResultToFile(tmp_dir, path_masproj, file_uuid, cell_farmat);
        }
        /// <summary>
        /// Only dict_data is sent for validation. Returns true only when the reply passes the shape
        /// check and success is true. Otherwise failMessage is the generic constant or the
        /// backend's text for the current UI culture, which is null when that culture is missing.
        /// </summary>
        public bool ValidateModelData(string projectPath, JObject workflowData, ref string failMessage)
        {
            string model_name = Common.ModuleHashDic[workflowData["model_code"].ToString()];
            XmlRpcStruct dict_data = new XmlRpcStruct();
            JsonHelper.JObjectToXmlRpcStruct((JObject)workflowData["dict_data"], dict_data);
            
            XmlRpcStruct result = ValidateModelData(projectPath, dict_data);

            if (!XmlRpcHandler.ValidateXmlRpcResult(result))
            {
                failMessage = FaileToValidateXmlRpcResult;
                return false;
            }

            if ((bool)result["success"])
            {
                return true;
            }
            else
            {
                Hashtable pair = (Hashtable)result["message"];
                failMessage = (string)pair[Thread.CurrentThread.CurrentUICulture.Name.Replace("-", "_")];
                return false;
            }

        }
    }


}
