/*
 * Runs the same update-or-create-then-run flow as the other model services, but for "bql"
 * workflows whose data holds only dict_data and settings. MakeModel converts both sections to
 * XmlRpcStruct, updates the workflow's environment object, or creates it when it does not exist,
 * then asks the environment to process the data. ValidateModelData sends the same sections to a
 * data-processing path for checking. BqlResultToFile exports results. Each helper sets the Url on
 * its shared proxy just before calling.
 */
using CookComputing.XmlRpc;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Handlers;
using DravoLio.Utilities.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;

namespace DravoLio.Services.Logics
{
    public class ModuleImportDocument_BQLService : IModuleImportDocument_BQLService
    {


        #region 私有属性和变量

        /// <summary>
        /// Used when a response fails validation. Server-sent messages are localized, but this text
        /// is not.
        /// </summary>
        private const string FaileToValidateXmlRpcResult = "Fail to validate XmlRpcResult";

        /// <summary>
        /// _moduleProxy serves per-workflow environment calls. _proxy serves validation and
        /// creation.
        /// </summary>
        private XmlRpcHandler.IModuleImporterXmlRpcProxy _moduleProxy = XmlRpcHandler.GetModuleImporterProxy();
        private XmlRpcHandler.IProxyManagerXmlRpcProxy _proxy = XmlRpcHandler.GetProxyManagerProxy();

        #endregion

        XmlRpcStruct ValidateModelData(string path_masproj, XmlRpcStruct dict_data, XmlRpcStruct settings)
        {
            // Validation goes to the data-processing path and does not touch the workflow
            // environment.
            _proxy.Url = "http://127.0.0.1:" + Common.EbtPort + "/data-process";
            return _proxy.ValidateBqlModelData(path_masproj, dict_data, settings);
        }


        /// <summary>
        /// 修改保存XmlRpcStruct数据到远程环境
        /// </summary>
        /// <param name="path_masproj"></param>
        /// <param name="dict_data"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        private XmlRpcStruct Update(string path_masproj, XmlRpcStruct dict_data, XmlRpcStruct settings, string workflowId)
        {
            // The workflow is selected only by the URL path.
            _moduleProxy.Url = $"http://127.0.0.1:{Common.EbtPort}/env/{workflowId}";
            return _moduleProxy.UpdateBql(path_masproj, dict_data, settings);
        }

        /// <summary>
        /// 创建和保存XmlRpcStruct数据到远程环境
        /// </summary>
        /// <param name="api_name"></param>
        /// <param name="path_masproj"></param>
        /// <param name="dict_data"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        private string Create_obj(string api_name, string workflowId, string path_masproj, XmlRpcStruct dict_data, XmlRpcStruct settings)
        {
            // Creation goes to the environment root, and the workflow is named by argument.
            _proxy.Url = "http://127.0.0.1:" + Common.EbtPort + "/env";
            return _proxy.Create_bql_obj(api_name, workflowId, path_masproj, dict_data, settings);
        }

        /// <summary>
        /// 计算结果采集
        /// </summary>
        /// <param name="workflowId"></param>
        /// <returns></returns>
        private XmlRpcStruct ProcessBqlData(string workflowId)
        {
            // Processing takes no arguments, so the workflow in the URL path is the one that runs.
            _moduleProxy.Url = $"http://127.0.0.1:{Common.EbtPort}/env/{workflowId}";
            return _moduleProxy.ProcessBqlData();
        }

        /// <summary>
        /// 计算
        /// </summary>
        /// <param name="projectPath"></param>
        /// <param name="workflowData"></param>
        /// <param name="workflowId"></param>
        /// <param name="failMessage"></param>
        /// <returns></returns>
        public bool MakeModel(string projectPath, JObject workflowData, string workflowId, ref string failMessage)
        {
            // workflowData must contain model_code, dict_data and settings.
            var moduleKey = Common.ModuleHashDic[workflowData["model_code"].ToString()];

            //业务逻辑处理需要保存环境中的数据
            var dictDataObj = new XmlRpcStruct();
            JsonHelper.JObjectToXmlRpcStruct((JObject)workflowData["dict_data"], dictDataObj);

            var settings = new XmlRpcStruct();
            JsonHelper.JObjectToXmlRpcStruct((JObject)workflowData["settings"], settings);

            try
            {
                // A rejected update response ends the method with the generic message.
                var updateResult = Update(projectPath, dictDataObj, settings, workflowId);
                if (!XmlRpcHandler.ValidateXmlRpcResult(updateResult))
                {
                    failMessage = FaileToValidateXmlRpcResult;
                    return false;
                }
            }
            catch (Exception subEx)
            {
                //404错误；修改不存在，create创建；
                if (subEx.Message == "NOT FOUND")
                {
                    // On an exact "NOT FOUND" message the object is created with api name "bql"
                    // and processing continues. Any other exception propagates.
                    Create_obj("bql", workflowId, projectPath, dictDataObj, settings);
                }
                else
                {
                    throw subEx;
                }
            }

            var workflowResult = ProcessBqlData(workflowId);
            
            if (!XmlRpcHandler.ValidateXmlRpcResult(workflowResult))
            {
                // Unlike the other failure paths, the reason comes from the response's message
                // table, keyed by culture name with "-" changed to "_", for example "zh-CN"
                // becomes "zh_CN".
                var msgHashTable = (Hashtable)workflowResult["message"];
                failMessage = (string)msgHashTable[System.Threading.Thread.CurrentThread.CurrentUICulture.Name.Replace("-", "_")];
                return false;
            }
            //完成状态刷新即可
            return true;
        }

        /// <summary>
        /// 计算结果转换为csv文件
        /// </summary>
        /// <param name="tmp_dir">文件保存的临时目录</param>
        /// <param name="path_masproj">项目壳压缩包文件的目录</param>
        /// <param name="file_uuid">项目壳压缩包结果集unid</param>
        /// <param name="cell_farmat"></param>
        /// <param name="workflowId"></param>
        /// <returns></returns>
        public XmlRpcStruct BqlResultToFile(string tmp_dir, string path_masproj, string file_uuid, string cell_farmat, string workflowId)
        {
            // The raw response is returned without validation.
            _moduleProxy.Url = $"http://127.0.0.1:{Common.EbtPort}/env/{workflowId}";
            return _moduleProxy.BqlResultToFile(tmp_dir, path_masproj, file_uuid, cell_farmat);
        }

        public bool ValidateModelData(string projectPath, JObject workflowData, ref string failMessage)
        {
            var moduleKey = Common.ModuleHashDic[workflowData["model_code"].ToString()];

            //业务逻辑处理需要保存环境中的数据
            var dictDataObj = new XmlRpcStruct();
            JsonHelper.JObjectToXmlRpcStruct((JObject)workflowData["dict_data"], dictDataObj);

            var settings = new XmlRpcStruct();
            JsonHelper.JObjectToXmlRpcStruct((JObject)workflowData["settings"], settings);

            // Calls the private three-argument overload.
            var modelDataResult = ValidateModelData(projectPath, dictDataObj, settings);

            if (!XmlRpcHandler.ValidateXmlRpcResult(modelDataResult))
            {
                failMessage = FaileToValidateXmlRpcResult;
                return false;
            }

            // A valid response with success false gives the localized message from its message
            // table, or null when the current culture has no entry.
            if ((bool)modelDataResult["success"])
            {
                return true;
            }

            var errorMsgHashTable = (Hashtable)modelDataResult["message"];
            failMessage = (string)errorMsgHashTable[System.Threading.Thread.CurrentThread.CurrentUICulture.Name.Replace("-", "_")];
            return false;
        }
    }
}
