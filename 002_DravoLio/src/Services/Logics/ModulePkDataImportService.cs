/*
 * Forwards PK data-import operations to a local XML-RPC service on the loopback address at
 * Common.EbtPort. Each method sets the Url of one of the two proxies held by the instance and then
 * makes a single remote call, returning the reply unchanged. Workflow-scoped calls go to
 * /env/{workflowId}, the start-value and dose file helpers and validation go to /pk, and object
 * creation goes to /env. The Url is state shared across methods, so it must be set just before
 * each call. Remote errors are not caught here.
 */
using CookComputing.XmlRpc;
using DravoLio.Utilities.Handlers;
using static DravoLio.Utilities.Handlers.XmlRpcHandler;

namespace DravoLio.Services.Logics
{
    public class ModulePkDataImportService : IModulePkDataImportService
    {
        /// <summary>
        /// The module importer proxy comes from XmlRpcHandler when the instance is built and serves
        /// every method except New_obj and ValidateModelData.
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
            // This call targets the plain /env endpoint and sends the workflow id as an argument
            // rather than as a path segment.
            _moduleProxy.Url = "http://127.0.0.1:" + Utilities.Commons.Common.EbtPort + "/env";
            return _moduleProxy.JsonDeserialize(projPath, workflowId);
        }

        public XmlRpcStruct JsonSerialize(string projPath, string workflowId)
        {
            _moduleProxy.Url = "http://127.0.0.1:" + Utilities.Commons.Common.EbtPort + "/env/" + workflowId;
            return _moduleProxy.JsonSerialize(projPath, workflowId);
        }

        public XmlRpcStruct FitRpc(string workflowId)
        {
            // FitRpc takes no arguments, so the fit runs for whichever workflow the URL path
            // names.
            _moduleProxy.Url = "http://127.0.0.1:" + Utilities.Commons.Common.EbtPort + "/env/" + workflowId;
            return _moduleProxy.FitRpc();
        }

        public XmlRpcStruct Update(string model_name, string path_masproj, XmlRpcStruct dict_data, XmlRpcStruct dict_start_values, XmlRpcStruct dict_optim_params, XmlRpcStruct dict_unit_output, XmlRpcStruct dict_data_dose, string workflowId)
        {
            // The workflow id only builds the URL. The model name and the five remaining inputs
            // are forwarded in their given order.
            _moduleProxy.Url = "http://127.0.0.1:" + Utilities.Commons.Common.EbtPort + "/env/" + workflowId;
            return _moduleProxy.Update(model_name, path_masproj, dict_data, dict_start_values, dict_optim_params, dict_unit_output, dict_data_dose);
        }

        public XmlRpcStruct SummeryRpc(string tmp_dir, string path_masproj, string file_uuid, string cell_farmat, string workflowId)
        {
            _moduleProxy.Url = "http://127.0.0.1:" + Utilities.Commons.Common.EbtPort + "/env/" + workflowId;
            // The workflow id is again used only in the path; the four file arguments are
            // forwarded as given.
            return _moduleProxy.SummeryRpc(tmp_dir, path_masproj, file_uuid, cell_farmat);
        }

        public XmlRpcStruct GetModuleName(string workflowId)
        {
            _moduleProxy.Url = "http://127.0.0.1:" + Utilities.Commons.Common.EbtPort + "/env/" + workflowId;
            return _moduleProxy.GetModuleName();
        }

        public XmlRpcStruct NewFileStartValue(string path_csv, string path_masproj, string data_id, string id_var_name, string model)
        {
            // PK file helpers share the /pk endpoint and need no workflow id.
            _moduleProxy.Url = "http://127.0.0.1:" + Utilities.Commons.Common.EbtPort + "/pk";
            // The subject column goes as the sort list; no stratification, and the file is created.
            return _moduleProxy.NewFileStartValue(path_csv, path_masproj, data_id, new[] { id_var_name }, model, new string[0], "create");
        }

        public XmlRpcStruct NewFileDoseFromModel(string path_csv, string path_masproj, string data_id, string id_var_name, string model)
        {
            _moduleProxy.Url = "http://127.0.0.1:" + Utilities.Commons.Common.EbtPort + "/pk";
            // One administration, as the wizard has no dose count.
            return _moduleProxy.NewFileDoseFromModel(path_csv, path_masproj, data_id, new[] { id_var_name }, model, 1, new string[0], "create");
        }

        public string New_obj(string api_name, string model_name, string path_masproj, XmlRpcStruct dict_data, XmlRpcStruct dict_start_values, XmlRpcStruct dict_optim_params, XmlRpcStruct dict_unit_output, XmlRpcStruct dict_data_dose)
        {
            // Creates a remote object through the proxy manager at /env, passing the model name
            // ahead of the data dictionaries, and returns the reply as a string.
            _proxy.Url = "http://127.0.0.1:" + Utilities.Commons.Common.EbtPort + "/env";
            return _proxy.New_obj(api_name, model_name, path_masproj, dict_data, dict_start_values, dict_optim_params,
                dict_unit_output, dict_data_dose);
        }

        public XmlRpcStruct ValidateModelData(string model_name, string path_masproj, XmlRpcStruct dict_data, XmlRpcStruct dict_start_values, XmlRpcStruct dict_optim_params, XmlRpcStruct dict_unit_output, XmlRpcStruct dict_data_dose)
        {
            // Validation goes through the proxy manager at /pk and maps to its PK-specific call,
            // with the same argument order as New_obj minus api_name.
            _proxy.Url = "http://127.0.0.1:" + Utilities.Commons.Common.EbtPort + "/pk";
            return _proxy.ValidatePkModelData(model_name, path_masproj, dict_data, dict_start_values, dict_optim_params,
    dict_unit_output, dict_data_dose);
        }
    }
}
