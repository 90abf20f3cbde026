/*
 * Drives the XML-RPC backend for one model type through validation, creation, fitting and summary
 * of a workflow. Public methods receive workflow data as a JObject whose dict_data,
 * dict_fixed_effects, dict_variance_structure and dict_options sections are each converted to an
 * XmlRpcStruct. Private helpers then send those structs either to a validation path or to the
 * workflow's environment. MakeModel has a fixed order: update the environment object, or create it
 * when it does not exist, then fit, then serialize the result into the project file. Two shared
 * proxies are used, and each call sets its proxy's Url first.
 */
using CookComputing.XmlRpc;
using DravoLio.Managers;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Handlers;
using DravoLio.Utilities.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;

namespace DravoLio.Services.Logics
{
    public class ModuleImportDocument_BEService : IModuleImportDocument_BEService
    {
        #region 私有属性和变量

        /// <summary>
        /// Used as failMessage whenever XmlRpcHandler rejects a response. It is not localized,
        /// unlike the server-sent messages.
        /// </summary>
        private const string FaileToValidateXmlRpcResult = "Fail to validate XmlRpcResult";

        /// <summary>
        /// _moduleProxy serves the workflow-specific and utility paths. _proxy serves model
        /// validation and object creation. Each call overwrites the Url of the proxy it uses.
        /// </summary>
        private XmlRpcHandler.IModuleImporterXmlRpcProxy _moduleProxy = XmlRpcHandler.GetModuleImporterProxy();
        private XmlRpcHandler.IProxyManagerXmlRpcProxy _proxy = XmlRpcHandler.GetProxyManagerProxy();

        #endregion

        /// <summary>
        /// This private overload sends the four converted sections for checking without touching
        /// the workflow environment. The public ValidateModelData below calls it.
        /// </summary>
        XmlRpcStruct ValidateModelData(string path_masproj, XmlRpcStruct dict_data, XmlRpcStruct dict_fixed_effects, XmlRpcStruct dict_variance_structures, XmlRpcStruct dict_options)
        {
            _proxy.Url = "http://127.0.0.1:" + Common.EbtPort + "/be";
            return _proxy.ValidateBeModelData(path_masproj, dict_data, dict_fixed_effects, dict_variance_structures, dict_options);
        }

        private XmlRpcStruct JsonSerialize(string projPath, string workflowId)
        {
            // The workflow is named both in the URL path and as an argument.
            _moduleProxy.Url = "http://127.0.0.1:" + Common.EbtPort + "/env/" + workflowId;
            return _moduleProxy.JsonSerialize(projPath, workflowId);
        }

        private XmlRpcStruct FitRpc(string workflowId)
        {
            // FitRpc takes no arguments, so the URL path alone decides which workflow is fitted.
            _moduleProxy.Url = $"http://127.0.0.1:{Common.EbtPort}/env/{workflowId}";
            return _moduleProxy.FitRpc();
        }

        private XmlRpcStruct Update(
            string path_masproj,
            XmlRpcStruct dict_data,
            XmlRpcStruct dict_fixed_effects,
            XmlRpcStruct dict_variance_structures,
            XmlRpcStruct dict_options,
            string workflowId)
        {
            // Unlike Create_obj, workflowId reaches the server only through the URL path.
            _moduleProxy.Url = $"http://127.0.0.1:{Common.EbtPort}/env/{workflowId}";
            return _moduleProxy.UpdateBe(path_masproj, dict_data, dict_fixed_effects, dict_variance_structures, dict_options);
        }

        /// <summary>
        /// 创建和保存XmlRpcStruct数据到远程环境
        /// </summary>
        /// <param name="api_name"></param>
        /// <param name="path_masproj"></param>
        /// <param name="dict_data"></param>
        /// <param name="dict_fixed_effects"></param>
        /// <param name="dict_variance_structures"></param>
        /// <param name="dict_options"></param>
        /// <returns></returns>
        private string Create_obj(string api_name, string workflowId, string path_masproj, XmlRpcStruct dict_data, XmlRpcStruct dict_fixed_effects, XmlRpcStruct dict_variance_structures, XmlRpcStruct dict_options)
        {
            // Creation goes to the environment root, with the api name and workflowId passed as
            // arguments. The returned string is passed back unchanged.
            _proxy.Url = "http://127.0.0.1:" + Common.EbtPort + "/env";
            return _proxy.Create_be_obj(api_name, workflowId, path_masproj, dict_data, dict_fixed_effects, dict_variance_structures, dict_options);
        }

        /// <summary>
        /// 验证输入是否合法
        /// </summary>
        public bool ValidateInput(string input_str, string input_type, string[] column_names)
        {
            // The checker's failure text is thrown away, so callers only learn whether the input
            // passed.
            string failMessage = string.Empty;
            return FormulaHelper.CheckInput(input_str, input_type, column_names, ref failMessage);
        }

        /// <summary>
        /// 检测是否为交叉重复设计
        /// </summary>
        /// <param name="path_masproj"></param>
        /// <param name="workflowData"></param>
        /// <returns></returns>
        public bool IsReplicatedCrossoverStudyDesign(string path_masproj, JObject workflowData)
        {
            // Missing project path, missing data or a missing dict_data section gives false
            // without calling the server.
            if (string.IsNullOrEmpty(path_masproj) || workflowData == null || !workflowData.ContainsKey("dict_data"))
            {
                return false;
            }

            var dictDataObj = new XmlRpcStruct();
            JsonHelper.JObjectToXmlRpcStruct((JObject)workflowData["dict_data"], dictDataObj);

            // The module proxy is pointed at the validation path here. Any later call on it sets
            // its own Url, so this value does not carry over.
            _moduleProxy.Url = "http://127.0.0.1:" + Common.EbtPort + "/be";
            var hashtable = _moduleProxy.GetIsCrossoverStudyDesign(path_masproj, dictDataObj);
            // The result is true only when the response exists, has both keys, reports status 0
            // and has is_replicated set to true. Any other response counts as not replicated.
            return hashtable != null && hashtable.ContainsKey("status")
                && hashtable.ContainsKey("is_replicated")
                && (int)(hashtable["status"]) == 0
                && (bool)hashtable["is_replicated"];
        }

        public Dictionary<string, string[]> GetCategoricalLevels(string projectPath, string uuid, string[] columnNames)
        {
            // uuid and the column names are forwarded as given.
            _moduleProxy.Url = "http://127.0.0.1:" + Common.EbtPort + "/utils";
            var hashtable = _moduleProxy.GetCategoricalLevels(projectPath, uuid, columnNames);


            Dictionary<string,string[]> levelDic = new Dictionary<string, string[]>();

            if (hashtable != null && hashtable.ContainsKey("status")
                && (int)(hashtable["status"]) == 0
                && hashtable.ContainsKey("levels"))
            {
                var levelArray = (object[])hashtable["levels"];

                // Levels are matched to columns by position. For example, columns ["A","B"] with
                // two level arrays map A to the first and B to the second. On a count mismatch, a
                // non-zero status or a missing key, the dictionary stays empty. Repeated column
                // names make Add throw.
                if (columnNames.Length == levelArray.Length)
                {
                    for (int index = 0; index < columnNames.Length; index++)
                    {
                        levelDic.Add(columnNames[index],(string[])levelArray[index]);
                    }
                }
            }

            return levelDic;
        }

        public bool ValidateModelData(string projectPath, JObject workflowData, ref string failMessage)
        {
            // workflowData must hold model_code plus the four sections. Note the singular key
            // dict_variance_structure.
            var moduleKey = Common.ModuleHashDic[workflowData["model_code"].ToString()];

            //业务逻辑处理需要保存环境中的数据
            var dictDataObj = new XmlRpcStruct();
            JsonHelper.JObjectToXmlRpcStruct((JObject)workflowData["dict_data"], dictDataObj);

            var dictFixedEffects = new XmlRpcStruct();
            JsonHelper.JObjectToXmlRpcStruct((JObject)workflowData["dict_fixed_effects"], dictFixedEffects);

            var dictVarianceStructureObj = new XmlRpcStruct();
            JsonHelper.JObjectToXmlRpcStruct((JObject)workflowData["dict_variance_structure"], dictVarianceStructureObj);

            var dictOptionsObj = new XmlRpcStruct();
            JsonHelper.JObjectToXmlRpcStruct((JObject)workflowData["dict_options"], dictOptionsObj);

            var modelDataResult = ValidateModelData(projectPath, dictDataObj, dictFixedEffects, dictVarianceStructureObj, dictOptionsObj);
            
            if (!XmlRpcHandler.ValidateXmlRpcResult(modelDataResult))
            {
                failMessage = FaileToValidateXmlRpcResult;
                return false;
            }

            // A valid response with success false carries a message table keyed by culture name.
            if ((bool)modelDataResult["success"])
            {
                return true;
            }

            var errorMsgHashTable = (Hashtable)modelDataResult["message"];
            // The UI culture name has its hyphen replaced to form the key, so "en-US" looks up
            // "en_US". A culture with no entry leaves failMessage null.
            failMessage = (string)errorMsgHashTable[System.Threading.Thread.CurrentThread.CurrentUICulture.Name.Replace("-", "_")];
            return false;
        }


        /// <summary>
        /// Runs the full build for one workflow: update or create the environment object, fit it,
        /// then serialize the result. Each step stops with the generic message on a rejected
        /// response.
        /// </summary>
        public bool MakeModel(string projectPath, JObject workflowData, string workflowId, ref string failMessage)
        {
            var moduleKey = Common.ModuleHashDic[workflowData["model_code"].ToString()];

            //业务逻辑处理需要保存环境中的数据
            var dictDataObj = new XmlRpcStruct();
            JsonHelper.JObjectToXmlRpcStruct((JObject)workflowData["dict_data"], dictDataObj);

            var dictFixedEffects = new XmlRpcStruct();
            JsonHelper.JObjectToXmlRpcStruct((JObject)workflowData["dict_fixed_effects"], dictFixedEffects);

            var dictVarianceStructureObj = new XmlRpcStruct();
            JsonHelper.JObjectToXmlRpcStruct((JObject)workflowData["dict_variance_structure"], dictVarianceStructureObj);

            var dictOptionsObj = new XmlRpcStruct();
            JsonHelper.JObjectToXmlRpcStruct((JObject)workflowData["dict_options"], dictOptionsObj);

            try
            {
                // The update is tried first, and a rejected response ends the method before
                // fitting.
                var xmlResult = Update(projectPath, dictDataObj, dictFixedEffects, dictVarianceStructureObj, dictOptionsObj, workflowId);
                if (!XmlRpcHandler.ValidateXmlRpcResult(xmlResult))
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
                    // Only an exception whose message is exactly "NOT FOUND" is read as "object
                    // not yet created". The object is then created with api name "model-be" and
                    // the method goes on to fitting.
                    Create_obj("model-be", workflowId, projectPath, dictDataObj, dictFixedEffects, dictVarianceStructureObj, dictOptionsObj);
                }
                else
                {
                    // Any other exception propagates to the caller.
                    throw subEx;
                }
            }
            //模块执行；
            var workflowResult = FitRpc(workflowId);
            if (!XmlRpcHandler.ValidateXmlRpcResult(workflowResult))
            {
                failMessage = FaileToValidateXmlRpcResult;
                return false;
            }
            //转换为masjson格式数据保存项目文件中
            var result = JsonSerialize(EnvironmentManager.ZipFilePath, workflowId);
            if (!XmlRpcHandler.ValidateXmlRpcResult(result))
            {
                failMessage = FaileToValidateXmlRpcResult;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 摘要查询
        /// </summary>
        /// <param name="tmp_dir">文件保存的临时目录</param>
        /// <param name="path_masproj">项目壳压缩包文件的目录</param>
        /// <param name="file_uuid">项目壳压缩包结果集unid</param>
        /// <param name="cell_farmat"></param>
        /// <param name="workflowId"></param>
        /// <returns></returns>
        public XmlRpcStruct SummeryRpc(string tmp_dir, string path_masproj, string file_uuid, string cell_farmat, string workflowId)
        {
            // The raw response is returned without validation, so callers must check it
            // themselves.
            _moduleProxy.Url = $"http://127.0.0.1:{Common.EbtPort}/env/{workflowId}";
            return _moduleProxy.SummeryRpc(tmp_dir, path_masproj, file_uuid, cell_farmat);
        }
    }

}
