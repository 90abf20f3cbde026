/*
 * Forwards NCA data-import operations to a local XML-RPC service on the loopback address at
 * Common.EbtPort. Each method first rewrites the Url of one of the two proxies held by the
 * instance, then makes a single remote call and returns its reply unchanged. Workflow-scoped calls
 * go to /env/{workflowId}, while the NCA file and figure helpers go to /nca and object creation
 * goes to /env. Both proxies' Url is state shared by every method, so the assignment must come
 * before each call. Errors from the remote calls are not caught here.
 */
using CookComputing.XmlRpc;
using DravoLio.Utilities.Handlers;
using static DravoLio.Utilities.Handlers.XmlRpcHandler;

namespace DravoLio.Services.Logics
{
    public class ModuleNcaDataImportService : IModuleNcaDataImportService
    {
        /// <summary>
        /// The module importer proxy comes from XmlRpcHandler when the instance is built and is
        /// reused by every method except New_obj and ValidateModelData.
        /// </summary>
        IModuleImporterXmlRpcProxy _moduleProxy = XmlRpcHandler.GetModuleImporterProxy();
        /// <summary>
        /// The proxy manager proxy is used only by New_obj and ValidateModelData.
        /// </summary>
        IProxyManagerXmlRpcProxy _proxy = XmlRpcHandler.GetProxyManagerProxy();

        public XmlRpcStruct FetchParams(string workflowId)
        {
            _moduleProxy.Url = "http://127.0.0.1:" + Utilities.Commons.Common.EbtPort + "/env/" + workflowId;
            return _moduleProxy.FetchParams();
        }

        public XmlRpcStruct JsonDeserialize(string projPath, string workflowId)
        {
            // Unlike the other workflow calls, this one targets the plain /env endpoint and passes
            // the workflow id as an argument instead of in the path.
            _moduleProxy.Url = "http://127.0.0.1:" + Utilities.Commons.Common.EbtPort + "/env";
            return _moduleProxy.JsonDeserialize(projPath, workflowId);
        }

        public XmlRpcStruct JsonSerialize(string projPath, string workflowId)
        {
            // The workflow id appears twice here: once in the URL path and again as a call
            // argument.
            _moduleProxy.Url = "http://127.0.0.1:" + Utilities.Commons.Common.EbtPort + "/env/" + workflowId;
            return _moduleProxy.JsonSerialize(projPath, workflowId);
        }

        public XmlRpcStruct Compute(string workflowId)
        {
            // Takes no arguments, so the workflow is chosen only by the URL path.
            _moduleProxy.Url = "http://127.0.0.1:" + Utilities.Commons.Common.EbtPort + "/env/" + workflowId;
            return _moduleProxy.Compute();
        }

        public XmlRpcStruct Update(string path_masproj, XmlRpcStruct dict_data, XmlRpcStruct dict_data_dose, XmlRpcStruct dict_data_slope_selector, XmlRpcStruct dict_setting_params, string workflowId)
        {
            // The workflow id only selects the endpoint and is not forwarded; the path and the
            // four dictionaries go through as given.
            _moduleProxy.Url = "http://127.0.0.1:" + Utilities.Commons.Common.EbtPort + "/env/" + workflowId;
            return _moduleProxy.Update(path_masproj, dict_data, dict_data_dose, dict_data_slope_selector, dict_setting_params);
        }

        public XmlRpcStruct NcaResultToFile(string tmp_dir, string path_masproj, string file_uuid, string cell_farmat, string workflowId)
        {
            _moduleProxy.Url = "http://127.0.0.1:" + Utilities.Commons.Common.EbtPort + "/env/" + workflowId;
            return _moduleProxy.NcaResultToFile(tmp_dir, path_masproj, file_uuid, cell_farmat);
        }

        public XmlRpcStruct SlopeSelectorFigure(string path_masproj, string data_id, string graph_id, string id_var_name, string time_var_name, string dv_var_name)
        {
            // Slope figures use the shared /nca endpoint, so no workflow id is involved.
            _moduleProxy.Url = "http://127.0.0.1:" + Utilities.Commons.Common.EbtPort + "/nca";
            // The single subject column is wrapped in a one-element array because the call takes
            // an array of id columns.
            return _moduleProxy.SlopeSelectorFigure(path_masproj, data_id, graph_id, new[] { id_var_name }, time_var_name, dv_var_name);
        }

        public XmlRpcStruct UpdateSlopeSelectorFigureBySlopeData(string slope_graph_id, string slope_file_path)
        {
            _moduleProxy.Url = "http://127.0.0.1:" + Utilities.Commons.Common.EbtPort + "/nca";
            return _moduleProxy.UpdateSlopeSelectorFigureBySlopeData(slope_graph_id, slope_file_path);
        }

        public XmlRpcStruct GetModuleType(string workflowId)
        {
            _moduleProxy.Url = "http://127.0.0.1:" + Utilities.Commons.Common.EbtPort + "/env/" + workflowId;
            return _moduleProxy.GetModuleType();
        }

        public XmlRpcStruct NewFileDose(string path_csv, string path_masproj, string data_id, string admin_type, string id_var_name)
        {
            _moduleProxy.Url = "http://127.0.0.1:" + Utilities.Commons.Common.EbtPort + "/nca";
            // The subject column goes as the sort list; no stratification, and the file is created.
            return _moduleProxy.NewFileDose(path_csv, path_masproj, data_id, admin_type, new[] { id_var_name }, new string[0], "create");
        }

        public XmlRpcStruct NewFileSlope(string path_csv, string path_masproj, string data_id, string slope_graph_id, string id_var_name, string time_var_name)
        {
            _moduleProxy.Url = "http://127.0.0.1:" + Utilities.Commons.Common.EbtPort + "/nca";
            // As in NewFileDose, the subject column travels as a one-element array, but no
            // stratification list or mode argument is sent.
            return _moduleProxy.NewFileSlope(path_csv, path_masproj, data_id, slope_graph_id, new[] { id_var_name }, time_var_name);
        }

        public string New_obj(string api_name, string path_masproj, XmlRpcStruct dict_data, XmlRpcStruct dict_data_dose, XmlRpcStruct dict_data_slope_selector, XmlRpcStruct dict_setting_params)
        {
            // Creates a remote object through the proxy manager at /env and returns its reply as a
            // plain string rather than an XmlRpcStruct.
            _proxy.Url = "http://127.0.0.1:" + Utilities.Commons.Common.EbtPort + "/env";
            return _proxy.New_obj(api_name, path_masproj, dict_data, dict_data_dose, dict_data_slope_selector, dict_setting_params);
        }

        public XmlRpcStruct ValidateModelData(string path_masproj, XmlRpcStruct dict_data, XmlRpcStruct dict_data_dose, XmlRpcStruct dict_data_slope_selector, XmlRpcStruct dict_setting_params)
        {
            // Validation goes through the proxy manager at /nca and maps to its NCA-specific
            // validation call. No workflow id is needed.
            _proxy.Url = "http://127.0.0.1:" + Utilities.Commons.Common.EbtPort + "/nca";
            return _proxy.ValidateNcaModelData(path_masproj, dict_data, dict_data_dose, dict_data_slope_selector, dict_setting_params);
        }
    }
}
