/*
 * Calls a local XML-RPC service to validate, build, compute and save an NCA model, and to create
 * NCA input files and slope-selector plots. Each private or public wrapper sets the Url of one of
 * two shared proxies to a loopback address made from Common.EbtPort and a path (/env/{workflowId},
 * /env, /nca or /plot), then makes one call. Because the proxy is shared, the Url set just before
 * a call is the one that call uses. The public model methods turn the JObject workflow sections
 * into XmlRpcStruct maps and add empty tau and duration entries to the dose maps. They then run
 * either a validation call or the update-or-create, compute and serialize sequence. Two dose
 * validators check user input locally without calling the service, and both report a translated
 * message through a ref string.
 */
using CookComputing.XmlRpc;
using DravoLio.Managers;
using DravoLio.Startup.Localization.Languages.MouduleMappingHeader;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Handlers;
using DravoLio.Utilities.Helpers;
using DravoLio.ViewModels;
using Newtonsoft.Json.Linq;
using NGettext.Wpf;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Data;
using System.Threading;

namespace DravoLio.Services.Logics
{
    public class ModuleImportDocument_NCAService : IModuleImportDocument_NCAService
    {
        /// <summary>
        /// Text put into failMessage whenever a result fails XmlRpcHandler.ValidateXmlRpcResult, so
        /// the caller never sees a service message in that case.
        /// </summary>
        private const string FaileToValidateXmlRpcResult = "Fail to validate XmlRpcResult";

        /// <summary>
        /// Proxy for the per-workflow, file-creation and plot calls; every wrapper reassigns its
        /// Url right before calling, so no path carries over from an earlier call.
        /// </summary>
        private DravoLio.Utilities.Handlers.XmlRpcHandler.IModuleImporterXmlRpcProxy _moduleProxy = DravoLio.Utilities.Handlers.XmlRpcHandler.GetModuleImporterProxy();
        /// <summary>
        /// Second proxy, used only for object creation and NCA model validation, and likewise
        /// retargeted before each use.
        /// </summary>
        private DravoLio.Utilities.Handlers.XmlRpcHandler.IProxyManagerXmlRpcProxy _proxy = DravoLio.Utilities.Handlers.XmlRpcHandler.GetProxyManagerProxy();

        /// <summary>
        /// Fetch parameters
        /// </summary>
        /// <returns></returns>
        private XmlRpcStruct FetchParams(string workflowId)
        {
            this._moduleProxy.Url = "http://127.0.0.1:" + Common.EbtPort + "/env/" + workflowId;
            return this._moduleProxy.FetchParams();
        }

        /// <summary>
        /// Json Deserialize
        /// </summary>
        /// <returns></returns>
        private XmlRpcStruct JsonDeserialize(string projPath, string workflowId)
        {
            // Unlike the other env calls, this one targets the /env root and passes the workflow
            // id as an argument rather than in the path.
            this._moduleProxy.Url = "http://127.0.0.1:" + Common.EbtPort + "/env";
            return this._moduleProxy.JsonDeserialize(projPath, workflowId);
        }

        /// <summary>
        /// Json Serialize
        /// </summary>
        /// <returns></returns>
        private XmlRpcStruct JsonSerialize(string projPath, string workflowId)
        {
            // JsonSerialize uses the per-workflow path and also passes the id as an argument.
            this._moduleProxy.Url = "http://127.0.0.1:" + Common.EbtPort + "/env/" + workflowId;
            return this._moduleProxy.JsonSerialize(projPath, workflowId);
        }

        /// <summary>
        /// Start Computing 
        /// </summary>
        /// <returns></returns>
        private XmlRpcStruct Compute(string workflowId)
        {
            this._moduleProxy.Url = "http://127.0.0.1:" + Common.EbtPort + "/env/" + workflowId;
            return this._moduleProxy.Compute();
        }

        /// <summary>
        /// Update Data
        /// </summary>
        /// <returns></returns>
        private XmlRpcStruct Update(string path_masproj, XmlRpcStruct dict_data, XmlRpcStruct dict_data_dose, XmlRpcStruct dict_data_slope_selector, XmlRpcStruct dict_setting_params, string workflowId)
        {
            // Here the workflow id only selects the endpoint; the service receives the project
            // path and the four data maps.
            this._moduleProxy.Url = "http://127.0.0.1:" + Common.EbtPort + "/env/" + workflowId;

            return this._moduleProxy.Update(path_masproj, dict_data, dict_data_dose, dict_data_slope_selector, dict_setting_params);
        }

        /// <summary>
        /// Output NCA values to file (with computations)
        /// </summary>
        /// <param name="tmp_dir"></param>
        /// <param name="path_masproj"></param>
        /// <param name="file_uuid"></param>
        /// <param name="cell_farmat"></param>
        /// <param name="workflowId"></param>
        /// <returns></returns>
        public XmlRpcStruct NcaResultToFile(string tmp_dir, string path_masproj, string file_uuid, string cell_farmat, string workflowId)
        {
            this._moduleProxy.Url = "http://127.0.0.1:" + Common.EbtPort + "/env/" + workflowId;
            return this._moduleProxy.NcaResultToFile(tmp_dir, path_masproj, file_uuid, cell_farmat);
        }

        /// <summary>
        /// Generate slope selector figure
        /// </summary>
        /// <param name="path_masproj"></param>
        /// <param name="data_id"></param>
        /// <param name="graph_id"></param>
        /// <param name="sort"></param>
        /// <param name="time_var_name"></param>
        /// <param name="dv_var_name"></param>
        /// <returns></returns>
        public XmlRpcStruct SlopeSelectorFigure(string path_masproj, string data_id, string graph_id, string[] sort, string time_var_name, string dv_var_name)
        {
            // Plot calls use the /plot path with no workflow id.
            this._moduleProxy.Url = "http://127.0.0.1:" + Common.EbtPort + "/plot";
            return this._moduleProxy.SlopeSelectorFigure(path_masproj, data_id, graph_id, sort, time_var_name, dv_var_name);
        }

        /// <summary>
        /// Update slope selector figure
        /// </summary>
        /// <param name="slope_graph_id"></param>
        /// <param name="slope_file_path"></param>
        /// <returns></returns>
        public XmlRpcStruct UpdateSlopeSelectorFigureBySlopeData(string slope_graph_id, string slope_file_path)
        {
            // The same /plot endpoint is used for redrawing from a saved slope file.
            this._moduleProxy.Url = "http://127.0.0.1:" + Common.EbtPort + "/plot";
            return this._moduleProxy.UpdateSlopeSelectorFigureBySlopeData(slope_graph_id, slope_file_path);
        }

        /// <summary>
        /// Get Module Type
        /// </summary>
        /// <returns></returns>
        private XmlRpcStruct GetModuleType(string workflowId)
        {
            this._moduleProxy.Url = "http://127.0.0.1:" + Common.EbtPort + "/env/" + workflowId;
            return this._moduleProxy.GetModuleType();
        }

        /// <summary>
        /// Create new NCA_firstdose module .csv file
        /// </summary>
        /// <param name="path_csv"></param>
        /// <param name="path_masproj"></param>
        /// <param name="data_id"></param>
        /// <param name="admin_type"></param>
        /// <param name="sort"></param>
        /// <param name="stratify_on"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public XmlRpcStruct NewFileDose(string path_csv, string path_masproj, string data_id, string admin_type, string[] sort, string[] stratify_on, string mode)
        {
            // File-creation calls use the /nca path with no workflow id.
            this._moduleProxy.Url = "http://127.0.0.1:" + Common.EbtPort + "/nca";
            return this._moduleProxy.NewFileDose(path_csv, path_masproj, data_id, admin_type, sort, stratify_on, mode);
        }

        /// <summary>
        /// Create new NCA_slope module file .csv file
        /// </summary>
        /// <param name="path_csv"></param>
        /// <param name="path_masproj"></param>
        /// <param name="data_id"></param>
        /// <param name="slope_graph_id"></param>
        /// <param name="sort"></param>
        /// <param name="time_var_name"></param>
        /// <returns></returns>
        public XmlRpcStruct NewFileSlope(string path_csv, string path_masproj, string data_id, string slope_graph_id, string[] sort, string time_var_name)
        {
            this._moduleProxy.Url = "http://127.0.0.1:" + Common.EbtPort + "/nca";
            return this._moduleProxy.NewFileSlope(path_csv, path_masproj, data_id, slope_graph_id, sort, time_var_name);
        }

        /// <summary>
        /// Create Object
        /// </summary>
        /// <param name="apiName"></param>
        /// <param name="workflowId"></param>
        /// <param name="path_masproj"></param>
        /// <param name="dict_data"></param>
        /// <param name="dict_data_dose"></param>
        /// <param name="dict_data_slope_selector"></param>
        /// <param name="dict_setting_params"></param>
        /// <returns></returns>
        private string Create_obj(string apiName, string workflowId, string path_masproj, XmlRpcStruct dict_data, XmlRpcStruct dict_data_dose, XmlRpcStruct dict_data_slope_selector, XmlRpcStruct dict_setting_params)
        {
            // The returned string is not read by MakeModel, its only caller here.
            this._proxy.Url = "http://127.0.0.1:" + Common.EbtPort + "/env";
            return this._proxy.Create_obj(apiName, workflowId, path_masproj, dict_data, dict_data_dose, dict_data_slope_selector, dict_setting_params);
        }

        /// <summary>
        /// Validate Model Data
        /// </summary>
        /// <param name="path_masproj"></param>
        /// <param name="dict_data"></param>
        /// <param name="dict_data_dose"></param>
        /// <param name="dict_data_slope_selector"></param>
        /// <param name="dict_setting_params"></param>
        /// <returns></returns>
        private XmlRpcStruct ValidateModelData(string path_masproj, XmlRpcStruct dict_data, XmlRpcStruct dict_data_dose, XmlRpcStruct dict_data_slope_selector, XmlRpcStruct dict_setting_params)
        {
            // Validation uses the shared /nca path rather than a per-workflow path.
            this._proxy.Url = "http://127.0.0.1:" + Common.EbtPort + "/nca";
            return this._proxy.ValidateNcaModelData(path_masproj, dict_data, dict_data_dose, dict_data_slope_selector, dict_setting_params);
        }

        /// <summary>
        /// Validate model data
        /// </summary>
        /// <param name="projectPath"></param>
        /// <param name="workflowData"></param>
        /// <param name="failMessage"></param>
        /// <returns></returns>
        public bool ValidateModelData(string projectPath, JObject workflowData, ref string failMessage)
        {
            // Each of the four workflow sections is cast to JObject and copied into its own
            // XmlRpcStruct before it is sent.
            XmlRpcStruct dictData = new XmlRpcStruct();
            JsonHelper.JObjectToXmlRpcStruct((JObject)workflowData["dict_data"], dictData);

            XmlRpcStruct dictDataDose = new XmlRpcStruct();
            JsonHelper.JObjectToXmlRpcStruct((JObject)workflowData["dict_data_dose"], dictDataDose);
            // If dict_units is a nested struct, missing tau and duration keys are added as empty
            // strings, so the service always receives both keys, and values already present are
            // kept; when dict_units is absent or not a struct, nothing is added.
            if (dictDataDose.ContainsKey("dict_units") && dictDataDose["dict_units"] is XmlRpcStruct)
            {
                var tmp_struct = (XmlRpcStruct)dictDataDose["dict_units"];
                if (!tmp_struct.ContainsKey("tau"))
                {
                    tmp_struct.Add("tau", "");
                }
                if (!tmp_struct.ContainsKey("duration"))
                {
                    tmp_struct.Add("duration", "");

                }
            }

            // The same padding is applied to dict_var_names.
            if (dictDataDose.ContainsKey("dict_var_names") && dictDataDose["dict_var_names"] is XmlRpcStruct)
            {
                var tmp_struct = (XmlRpcStruct)dictDataDose["dict_var_names"];
                if (!tmp_struct.ContainsKey("tau"))
                {
                    tmp_struct.Add("tau", "");
                }
                if (!tmp_struct.ContainsKey("duration"))
                {
                    tmp_struct.Add("duration", "");

                }
            }

            XmlRpcStruct dictDataSlopeSelector = new XmlRpcStruct();
            JsonHelper.JObjectToXmlRpcStruct((JObject)workflowData["dict_data_slope_selector"], dictDataSlopeSelector);

            XmlRpcStruct dictSettingParams = new XmlRpcStruct();
            JsonHelper.JObjectToXmlRpcStruct((JObject)workflowData["dict_setting_params"], dictSettingParams);

            // The path sent for validation is EnvironmentManager.ZipFilePath, not projectPath.
            var r = EnvironmentManager.ZipFilePath;

            XmlRpcStruct validteRes = this.ValidateModelData(r, dictData, dictDataDose, dictDataSlopeSelector, dictSettingParams);
            // The result's shape is checked first, so the success and message keys are read only
            // from a result that passed this check.
            if (!XmlRpcHandler.ValidateXmlRpcResult(validteRes))
            {
                failMessage = FaileToValidateXmlRpcResult;
                return false;
            }

            // The success flag is unboxed directly as bool.
            if ((bool)validteRes["success"])
            {
                return true;
            }
            else
            {
                // On failure the message is a table keyed by UI culture with an underscore, so
                // "zh-CN" looks up "zh_CN"; if that key is absent, the Hashtable returns null and
                // failMessage becomes null.
                Hashtable failMessageStruct = (Hashtable)validteRes["message"];
                failMessage = (string)failMessageStruct[Thread.CurrentThread.CurrentUICulture.Name.Replace("-", "_")];
                return false;
            }
        }

        /// <summary>
        /// Make Model
        /// </summary>
        /// <param name="projectPath"></param>
        /// <param name="workflowData"></param>
        /// <param name="workflowId"></param>
        /// <param name="failMessage"></param>
        /// <returns></returns>
        public bool MakeModel(string projectPath, JObject workflowData, string workflowId, ref string failMessage)
        {
            // The input is converted and padded exactly as in ValidateModelData, so both calls
            // send the service the same shape of data.
            XmlRpcStruct dictData = new XmlRpcStruct();
            JsonHelper.JObjectToXmlRpcStruct((JObject)workflowData["dict_data"], dictData);

            XmlRpcStruct dictDataDose = new XmlRpcStruct();
            JsonHelper.JObjectToXmlRpcStruct((JObject)workflowData["dict_data_dose"], dictDataDose);

            if (dictDataDose.ContainsKey("dict_units") && dictDataDose["dict_units"] is XmlRpcStruct)
            {
                var tmp_struct = (XmlRpcStruct)dictDataDose["dict_units"];
                if (!tmp_struct.ContainsKey("tau"))
                {
                    tmp_struct.Add("tau", "");
                }
                if (!tmp_struct.ContainsKey("duration"))
                {
                    tmp_struct.Add("duration", "");

                }
            }

            if (dictDataDose.ContainsKey("dict_var_names") && dictDataDose["dict_var_names"] is XmlRpcStruct)
            {
                var tmp_struct = (XmlRpcStruct)dictDataDose["dict_var_names"];
                if (!tmp_struct.ContainsKey("tau"))
                {
                    tmp_struct.Add("tau", "");
                }
                if (!tmp_struct.ContainsKey("duration"))
                {
                    tmp_struct.Add("duration", "");

                }
            }

            XmlRpcStruct dictDataSlopeSelector = new XmlRpcStruct();
            JsonHelper.JObjectToXmlRpcStruct((JObject)workflowData["dict_data_slope_selector"], dictDataSlopeSelector);

            XmlRpcStruct dictSettingParams = new XmlRpcStruct();
            JsonHelper.JObjectToXmlRpcStruct((JObject)workflowData["dict_setting_params"], dictSettingParams);

            // The existing model object is updated first; the service reports a workflow with no
            // object yet by throwing with the message "NOT FOUND".
            try
            {
                XmlRpcStruct updateRes = Update(projectPath, dictData, dictDataDose, dictDataSlopeSelector, dictSettingParams, workflowId);
                if (!XmlRpcHandler.ValidateXmlRpcResult(updateRes))
                {
                    failMessage = FaileToValidateXmlRpcResult;
                    return false;
                }
            }
            catch (Exception e)
            {
                // Only that exact message triggers creation, and any other exception propagates to
                // the caller.
                if (e.Message == "NOT FOUND")
                {
                    // The object is created under the "model-nca" API name with the same data, and
                    // its return value is not checked before computing.
                    Create_obj("model-nca", workflowId, projectPath, dictData, dictDataDose, dictDataSlopeSelector, dictSettingParams);
                }
                else
                {
                    throw e;
                }
            }

            // Compute runs after either the update or the create, so a new object is computed in
            // the same pass.
            XmlRpcStruct computeRes = Compute(workflowId);
            if (!XmlRpcHandler.ValidateXmlRpcResult(computeRes))
            {
                failMessage = FaileToValidateXmlRpcResult;
                return false;
            }

            // Serialization writes to EnvironmentManager.ZipFilePath after computing, and true is
            // returned only when update (if it succeeded), compute and serialize all passed
            // validation.
            XmlRpcStruct jsonSerializeRes = JsonSerialize(EnvironmentManager.ZipFilePath, workflowId);
            if (!XmlRpcHandler.ValidateXmlRpcResult(jsonSerializeRes))
            {
                failMessage = FaileToValidateXmlRpcResult;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Validate new file for dose estimation in module input getting mode
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="doseMapParams"></param>
        /// <param name="selectedDoseType"></param>
        /// <param name="failMessage"></param>
        /// <returns></returns>
        public bool ValidateNewFileDoseInInputMode(DataTable dataTable, ObservableCollection<ModuleMapParam> doseMapParams, string selectedDoseType, ref string failMessage)
        {
            // With zero rows or columns the maximum index is -1, the cell loops do not run, and
            // only the unit check can fail.
            int maxColumnIndex = dataTable.Columns.Count - 1;
            int maxRowIndex = dataTable.Rows.Count - 1;
            // 如果数值有缺失
            if (selectedDoseType == "ss") 
            {
                failMessage = Translation._("请保证 \"剂量表格\" 填写完整，包括给药间隔 (Tau)。");
            }
            else
            {
                failMessage = Translation._("请保证 \"剂量表格\" 填写完整，Tau列除外");
            }
           
            for (int i = 0; i <= maxRowIndex; i++)
            {
                for (int j = 0; j <= maxColumnIndex; j++)
                {
                    // A DBNull cell turns into an empty string here, so a missing value and a
                    // blank value are both treated as absent.
                    var val = dataTable.Rows[i][j].ToString(); // 值
                    // Any column named tau, in any letter case, may be empty unless the dose type
                    // is "ss"; any other empty cell fails at once.
                    if (!(dataTable.Columns[j].ColumnName.ToLower() == "tau" && selectedDoseType != "ss") && string.IsNullOrEmpty(val)) // 如果值缺失
                    {
                        return false;
                    }
                }
            }

            // 如果有单位缺失
            foreach (var x in doseMapParams)
            {
                // Mapping entries keyed "none" are skipped; any other entry that has a unit but an
                // empty Unit string fails.
                if (x.Key != "none" && x.HasUnit && x.Unit == "")
                {
                    // For example, with dose type "md" a tau entry with no unit passes, while with
                    // "ss" it fails.
                    if (!(x.Key == "tau" && selectedDoseType != "ss")) // 如果是非ss模式，则无需对Tau进行单位检验
                    {
                        failMessage = string.Format(Translation._("单位缺失: {0}"), Resources.GetResourceByKey(x.Name));
                        return false;
                    }
                }
            }
            // On success failMessage still holds the missing-value text set above, so callers must
            // go by the return value.
            return true;
        }

        /// <summary>
        /// Validate new file for dose estimation in module import getting mode
        /// </summary>
        /// <param name="doseMapParams"></param>
        /// <param name="selectedDoseType"></param>
        /// <param name="failMessage"></param>
        /// <returns></returns>
        public bool ValidateNewFileDoseInImportMode(ObservableCollection<ModuleMapParam> doseMapParams, string selectedDoseType, ref string failMessage)
        {
            // Only required entries and tau are checked; optional entries other than tau are never
            // looked at.
            foreach (var x in doseMapParams)
            {
                if (x.IsNecessary || x.Key == "tau") // 只有必填项和给药间隔tau
                {
                    // An unset entry fails unless it is tau and the dose type is not "ss", in
                    // which case the loop moves on.
                    if (x.HasSet == false)
                    {
                        if (x.Key == "tau" && selectedDoseType != "ss") // tau非ss模式，不用检查
                        {
                            continue;
                        }
                        failMessage = string.Format(Translation._("请设定 \"{0}\""), Resources.GetResourceByKey(x.Name));
                        return false;
                    }
                    // This is reached only for entries that are set; a set entry with a unit but
                    // an empty Unit string fails, except tau outside "ss".
                    if (x.HasSet == true && x.HasUnit && x.Unit == "") // 有单位，但管理员并未设定单位
                    {
                        if (!(x.Key == "tau" && selectedDoseType != "ss")) // ss时，一定需要检查tau
                        {
                            failMessage = string.Format(Translation._("单位缺失: {0}"), Resources.GetResourceByKey(x.Name));
                            return false;
                        }
                    }
                }
            }
            // When every entry passes, failMessage keeps whatever value the caller passed in.
            return true;
        }
    }
}
