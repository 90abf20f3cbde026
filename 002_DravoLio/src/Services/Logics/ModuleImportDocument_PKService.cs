using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Threading;

using Telerik.Windows.Documents.Spreadsheet.Model;

using CookComputing.XmlRpc;

using NGettext.Wpf;

using Newtonsoft.Json.Linq;

using DravoLio.Managers;
using MouduleMappingHeader = DravoLio.Startup.Localization.Languages.MouduleMappingHeader;

using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Helpers;
using DravoLio.Utilities.Handlers;

using DravoLio.ViewModels;
using DravoLio.Views;

namespace DravoLio.Services.Logics
{
    public class ModuleImportDocument_PKService : IModuleImportDocument_PKService
    {
        /// <summary>
        /// Generic, untranslated text returned through failMessage whenever a backend reply fails
        /// XmlRpcHandler's shape check.
        /// </summary>
        private const string FaileToValidateXmlRpcResult = "Fail to validate XmlRpcResult";

        /// <summary>
        /// Used for per-workflow calls under /env/{workflowId} and for the /pk file builders.
        /// </summary>
        private XmlRpcHandler.IModuleImporterXmlRpcProxy _moduleProxy
            = XmlRpcHandler.GetModuleImporterProxy();
        /// <summary>
        /// Used for /pk validation and for object creation at /env.
        /// </summary>
        private XmlRpcHandler.IProxyManagerXmlRpcProxy _proxy
            = XmlRpcHandler.GetProxyManagerProxy();

        /// <summary>
        /// Sends already converted sections to /pk for validation and returns the raw reply; the
        /// public overload reads its success and message fields.
        /// </summary>
        private XmlRpcStruct ValidateModelData(
            string model_name, 
            string path_masproj, 
            XmlRpcStruct dict_data, 
            XmlRpcStruct dict_start_values, 
            XmlRpcStruct dict_optim_params, 
            XmlRpcStruct dict_unit_output,
            XmlRpcStruct dict_data_dose)
        {
            _proxy.Url = "http://{0}:{1}/pk".F("127.0.0.1", Common.EbtPort);
            return _proxy.ValidatePkModelData(model_name, path_masproj, dict_data, 
                dict_start_values, dict_optim_params, dict_unit_output,dict_data_dose);
        }

        /// <summary>
        /// Pushes new data into the backend object registered for workflowId. MakeModel treats an
        /// exception whose message is NOT FOUND as a sign that no object exists yet.
        /// </summary>
        private XmlRpcStruct Update(
            string model_name,
            string path_masproj,
            XmlRpcStruct dict_data,
            XmlRpcStruct dict_start_values,
            XmlRpcStruct dict_optim_params,
            XmlRpcStruct dict_unit_output,
            XmlRpcStruct dict_data_dose,
            string workflowId)
        {
            _moduleProxy.Url = "http://{0}:{1}/env/{2}".F("127.0.0.1", Common.EbtPort, workflowId);
            return _moduleProxy.Update(model_name, path_masproj, dict_data, 
                dict_start_values, dict_optim_params, dict_unit_output, dict_data_dose);
        }

        /// <summary>
        /// Registers a new backend object under workflowId at /env, passing api_name through as
        /// given; MakeModel uses model-pk and ignores the returned string.
        /// </summary>
        private string Create_obj(string api_name,
            string workflowId,
            string model_name,
            string path_masproj,
            XmlRpcStruct dict_data,
            XmlRpcStruct dict_start_values,
            XmlRpcStruct dict_optim_params,
            XmlRpcStruct dict_unit_output,
            XmlRpcStruct dict_data_dose)
        {
            _proxy.Url = "http://{0}:{1}/env".F("127.0.0.1", Common.EbtPort);
            return _proxy.Create_obj(api_name,
                                     workflowId,
                                     model_name,
                                     path_masproj,
                                     dict_data,
                                     dict_start_values,
                                     dict_optim_params,
                                     dict_unit_output,
                                     dict_data_dose);
        }
        /// <summary>
        /// Asks the workflow's backend object to serialise to projPath; MakeModel passes the
        /// environment's zip file path.
        /// </summary>
        private XmlRpcStruct JsonSerialize(string projPath, string workflowId)
        {
            _moduleProxy.Url = "http://{0}:{1}/env/{2}".F("127.0.0.1", Common.EbtPort, workflowId);
            return _moduleProxy.JsonSerialize(projPath, workflowId);
        }

        /// <summary>
        /// Takes no data, since the object was already filled by Update or Create_obj.
        /// </summary>
        private XmlRpcStruct FitRpc(string workflowId)
        {
            _moduleProxy.Url = "http://{0}:{1}/env/{2}".F("127.0.0.1", Common.EbtPort, workflowId);
            return _moduleProxy.FitRpc();
        }
        /// <summary>
        /// Asks the backend to build a dose file from the CSV for the given model, sort and
        /// stratify columns, dose count and mode. The reply is returned without any shape check.
        /// </summary>
        public XmlRpcStruct NewFileDose(
            string path_csv, 
            string path_masproj, 
            string data_id, 
            string[] sort, 
            string model, 
            int n_dose, 
            string[] stratify_on, 
            string mode)
        {
            _moduleProxy.Url = "http://{0}:{1}/pk".F("127.0.0.1", Common.EbtPort);
            return _moduleProxy.NewFileDoseFromModel(path_csv, path_masproj, data_id, sort, model, n_dose, stratify_on,mode);
        }

        /// <summary>
        /// Works like NewFileDose but requests a start-value file and has no dose count.
        /// </summary>
        public XmlRpcStruct NewFileInitialValue(
            string path_csv, 
            string path_masproj, 
            string data_id, 
            string[] sort, 
            string model, 
            string[] stratify_on,
            string mode)
        {
            _moduleProxy.Url = "http://{0}:{1}/pk".F("127.0.0.1", Common.EbtPort);
            return _moduleProxy.NewFileStartValue(path_csv, path_masproj, data_id, sort, model, stratify_on, mode);
        }

        /// <summary>
        /// Checks a dose table typed in by the user. Every cell in the used range must be
        /// non-empty, except in columns whose row-0 header reads tau in any case. Every mapped
        /// parameter that carries a unit must have one filled in, except tau and entries keyed
        /// none. The first problem found sets a translated failMessage and returns false.
        /// </summary>
        public bool ValidateNewFileDoseInInputMode(CsvSpreadsheet doseSpreadsheet, 
            ObservableCollection<ModuleMapParam> doseMapParams,
            ref string failMessage)
        {
            // ToIndex is the bottom-right cell of the used range, so these hold the last indexes,
            // not counts, and the loops use <=. For example, a used range of A1:C4 gives
            // columnCount 2 and rowCount 3, so 12 cells are checked.
            int columnCount = doseSpreadsheet.Spreadsheet.ActiveWorksheet.UsedCellRange.ToIndex.ColumnIndex;
            int rowCount = doseSpreadsheet.Spreadsheet.ActiveWorksheet.UsedCellRange.ToIndex.RowIndex;
            for (int i = 0; i <= rowCount; i++)
            {
                for (int j = 0; j <= columnCount; j++)
                {
                    ICellValue x = doseSpreadsheet.Spreadsheet.ActiveWorksheet.Cells[i, j].GetValue().Value;
                    // The header is read for every cell to exempt tau columns; row 0 itself is
                    // part of the emptiness check, because the loop starts there.
                    if (doseSpreadsheet.Spreadsheet.ActiveWorksheet.Cells[0, j].GetValue().Value.RawValue.ToLower() != "tau")
                    {
                        if (x.ValueType == CellValueType.Empty)
                        {
                            failMessage = Translation._("请保证 \"剂量表格\" 填写完整");
                            return false;
                        }
                    }
                }
            }

            foreach (var item in doseMapParams)
            {
                // Entries keyed none take no part in the unit check.
                if (item.Key == "none")
                    continue;
                if (item.HasUnit && item.Unit == "" && item.Key != "tau")
                {
                    failMessage = Translation._("单位缺失: {0}").F(MouduleMappingHeader.Resources.GetResourceByKey(item.Name));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// In import mode only necessary parameters are checked: each must be set, and a
        /// unit-bearing one other than tau needs a non-empty unit. Optional parameters pass even
        /// when unset.
        /// </summary>
        public bool ValidateNewFileDoseInImportMode(
            ObservableCollection<ModuleMapParam> doseMapParams,
            ref string failMessage)
        {
            foreach (var item in doseMapParams)
            {
                if (item.IsNecessary)
                {
                    if (!item.HasSet)
                    {
                        // The parameter's Name is looked up in the localised mapping headers, so
                        // the message shows the translated column title.
                        failMessage = Translation._("请设定 \"{0}\"").F(MouduleMappingHeader.Resources.GetResourceByKey(item.Name));
                        return false;
                    }
                    if (item.HasUnit && item.Unit == "" && item.Key != "tau")
                    {
                        failMessage = Translation._("单位缺失: {0}").F(MouduleMappingHeader.Resources.GetResourceByKey(item.Name));
                        return false;
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// Converts the workflow's JSON sections and has the backend validate them. Returns true
        /// only when the reply passes the shape check and its success flag is true. Otherwise
        /// failMessage holds the generic constant or the backend's text for the current UI culture.
        /// </summary>
        public bool ValidateModelData(string projectPath,
            JObject workflowData,
            ref string failMessage)
        {
            // model_code must be a key of Common.ModuleHashDic, which supplies the model name sent
            // to the backend.
            string model_name = Common.ModuleHashDic[workflowData["model_code"].ToString()];
            XmlRpcStruct dict_data = new XmlRpcStruct();
            // Each section is cast to JObject, so a section holding a non-object JSON value makes
            // the cast throw.
            JsonHelper.JObjectToXmlRpcStruct((JObject)workflowData["dict_data"], dict_data);

            XmlRpcStruct dict_data_dose = new XmlRpcStruct();
            JsonHelper.JObjectToXmlRpcStruct((JObject)workflowData["dict_data_dose"], dict_data_dose);
            // Empty duration and tau entries are added to the dose units and variable names when
            // absent, so the backend receives both keys; values already present are kept.
            if (dict_data_dose.ContainsKey("dict_units") && dict_data_dose["dict_units"] is XmlRpcStruct)
            {
                XmlRpcStruct unit = (XmlRpcStruct)dict_data_dose["dict_units"];
                if (!unit.ContainsKey("duration"))
                {
                    unit.Add("duration", "");
                }
                if (!unit.ContainsKey("tau"))
                {
                    unit.Add("tau", "");
                }
            }
            if (dict_data_dose.ContainsKey("dict_var_names") && dict_data_dose["dict_var_names"] is XmlRpcStruct)
            {
                XmlRpcStruct unit_var = (XmlRpcStruct)dict_data_dose["dict_var_names"];
                if (!unit_var.ContainsKey("duration"))
                {
                    unit_var.Add("duration", "");
                }
                if (!unit_var.ContainsKey("tau"))
                {
                    unit_var.Add("tau", "");
                }
            }


            XmlRpcStruct dict_start_values = new XmlRpcStruct();
            JsonHelper.JObjectToXmlRpcStruct((JObject)workflowData["dict_start_values"], dict_start_values);

            XmlRpcStruct dict_optim_params = new XmlRpcStruct();
            JsonHelper.JObjectToXmlRpcStruct((JObject)workflowData["dict_optim_params"], dict_optim_params);

            XmlRpcStruct dict_unit_output = new XmlRpcStruct();
            JsonHelper.JObjectToXmlRpcStruct((JObject)workflowData["dict_unit_output"], dict_unit_output);

            XmlRpcStruct result = ValidateModelData(
                model_name, projectPath, dict_data,
                dict_start_values, dict_optim_params, dict_unit_output, dict_data_dose);
            if (!XmlRpcHandler.ValidateXmlRpcResult(result))
            {
                failMessage = FaileToValidateXmlRpcResult;
                return false;
            }

            // On failure the reply's message is a table of texts keyed by culture name.
            if ((bool)result["success"])
            {
                return true;
            }
            else
            {
                Hashtable pair = (Hashtable)result["message"];
                // Culture names become underscore keys, so zh-CN reads the zh_CN entry; a culture
                // missing from the table leaves failMessage null.
                failMessage = (string)pair[Thread.CurrentThread.CurrentUICulture.Name.Replace("-", "_")];
                return false;
            }
        }

        /// <summary>
        /// Pushes the workflow's data to its backend object, fits it, then serialises it to the
        /// environment's zip file path. Any step whose reply fails the shape check returns false
        /// with the generic message. The update is tried first; a NOT FOUND exception leads to
        /// creation instead, and any other exception propagates.
        /// </summary>
        public bool MakeModel(string projectPath,
            JObject workflowData,
            string workflowId,
            ref string failMessage)
        {
            string model_name = Common.ModuleHashDic[workflowData["model_code"].ToString()];
            XmlRpcStruct dict_data = new XmlRpcStruct();
            JsonHelper.JObjectToXmlRpcStruct((JObject)workflowData["dict_data"], dict_data);

            XmlRpcStruct dict_data_dose = new XmlRpcStruct();
            JsonHelper.JObjectToXmlRpcStruct((JObject)workflowData["dict_data_dose"], dict_data_dose);
            // Unlike validation, only duration is added to the units here. A missing duration
            // variable name defaults to Duration, not to an empty string, while tau still defaults
            // to empty.
            if (dict_data_dose.ContainsKey("dict_units") && dict_data_dose["dict_units"] is XmlRpcStruct)
            {
                XmlRpcStruct unit = (XmlRpcStruct)dict_data_dose["dict_units"];
                if (!unit.ContainsKey("duration"))
                {
                    unit.Add("duration", "");
                }
            }
            if (dict_data_dose.ContainsKey("dict_var_names") && dict_data_dose["dict_var_names"] is XmlRpcStruct)
            {
                XmlRpcStruct unit_var = (XmlRpcStruct)dict_data_dose["dict_var_names"];
                if (!unit_var.ContainsKey("duration"))
                {
                    unit_var.Add("duration", "Duration");
                }
                if (!unit_var.ContainsKey("tau"))
                {
                    unit_var.Add("tau", "");
                }
            }
            XmlRpcStruct dict_start_values = new XmlRpcStruct();
            JsonHelper.JObjectToXmlRpcStruct((JObject)workflowData["dict_start_values"], dict_start_values);

            XmlRpcStruct dict_optim_params = new XmlRpcStruct();
            JsonHelper.JObjectToXmlRpcStruct((JObject)workflowData["dict_optim_params"], dict_optim_params);

            XmlRpcStruct dict_unit_output = new XmlRpcStruct();
            JsonHelper.JObjectToXmlRpcStruct((JObject)workflowData["dict_unit_output"], dict_unit_output);

            try
            {
                if (!XmlRpcHandler.ValidateXmlRpcResult(
                    Update(model_name, projectPath, dict_data, 
                    dict_start_values, dict_optim_params, dict_unit_output,
                    dict_data_dose, workflowId)))
                {
                    failMessage = FaileToValidateXmlRpcResult;
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Only an exception whose message is exactly NOT FOUND leads to creation. The
                // reply from creation is not checked before fitting.
                if (ex.Message == "NOT FOUND")
                {
                    Create_obj("model-pk",
                               workflowId,
                               model_name,
                               projectPath,
                               dict_data,
                               dict_start_values,
                               dict_optim_params,
                               dict_unit_output,
                               dict_data_dose);
                }
                else
                {
                    throw ex;
                }
            }

            // Fitting runs once the object exists, whether it was just updated or just created.
            if (!XmlRpcHandler.ValidateXmlRpcResult(
                 FitRpc(workflowId)))
            {
                failMessage = FaileToValidateXmlRpcResult;
                return false;
            }

            // Serialisation is reached only after a fit whose reply passed the shape check.
            if (!XmlRpcHandler.ValidateXmlRpcResult(
                 JsonSerialize(EnvironmentManager.ZipFilePath, workflowId)))
            {
                failMessage = FaileToValidateXmlRpcResult;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Requests the summary from the workflow's backend object with these arguments and returns
        /// the raw reply without a shape check.
        /// </summary>
        public XmlRpcStruct SummeryRpc(string tmp_dir, string path_masproj, string file_uuid, string cell_farmat, string workflowId)
        {
            _moduleProxy.Url = "http://{0}:{1}/env/{2}".F("127.0.0.1", Common.EbtPort, workflowId);
            return _moduleProxy.SummeryRpc(tmp_dir, path_masproj, file_uuid, cell_farmat);
        }
    }
}
