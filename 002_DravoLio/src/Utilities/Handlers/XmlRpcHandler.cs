using CookComputing.XmlRpc;
using DravoLio.Utilities.Attribute;
using DravoLio.Utilities.Commons;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace DravoLio.Utilities.Handlers
{
    /// <summary>
    /// A container with no instance state: nested proxy interfaces, one static timeout field, and
    /// static methods that build proxies or inspect results.
    /// </summary>
    public class XmlRpcHandler
    {
        /// <summary>
        /// XmlRpcUrl sets the default endpoint, so the generated proxy posts every call of this
        /// interface to this URL unless its Url property is reassigned afterwards.
        /// </summary>
        [XmlRpcUrl("http://127.0.0.1:5001/plot")]
        public interface IPlotXmlRpcProxy : IXmlRpcProxy
        {
           
            /// <summary>
            /// Neither this method nor the next plot call carries the mutex attribute, so
            /// MutexDecoratorCreator sees no mark on it.
            /// </summary>
            [XmlRpcMethod("get_columns")]
            XmlRpcStruct GetColumns(string dataPath, string datasetFormat);
            /// <summary>
            /// XML-RPC has no named arguments, so parameters go out by position only. Reordering or
            /// inserting C# parameters changes what the server receives, even when every name stays
            /// the same.
            /// </summary>
            [XmlRpcMethod("ba_plot_fit")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            XmlRpcStruct GetBAPlotFit(string dataPath, string path_masproj, string varNameGroup, string varNameDv, string varNamePred,string legend);
            [XmlRpcMethod("vpc_mbma_plot")]
            XmlRpcStruct VpcMBMAPsnPlot(string vpcResultsFile, string vpcBinsFile, string vpcTabFile, string outputPath, string varNameId,
                string varNameTime, string varNameSize, string varNameDv, string unitConc, string unitTime);
            [XmlRpcMethod("show_figure_in_dash")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            XmlRpcStruct ShowFigInDash(string path_masproj, string uuid, bool isProject);
            [XmlRpcMethod("save_dash_figure")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            XmlRpcStruct SaveDashFigure(string path_masproj, string uuid, bool isProject);
            [XmlRpcMethod("clear_env_figure")]
            XmlRpcStruct ClearEnvFigure();
            [XmlRpcMethod("delete_figure_by_uuid")]
            XmlRpcStruct DeleteFigureByUuid(string uuid);
            /// <summary>
            /// Each XmlRpcStruct goes out as an XML-RPC struct, so every value inside it must be a
            /// type XML-RPC.NET can map, such as a string, int, bool, double, array or nested
            /// struct.
            /// </summary>
            [XmlRpcMethod("covariates_and_random_param_mat_plot")]
            XmlRpcStruct CovariatesAndRandomParamMatPlot(string dataPath, string idVarName,XmlRpcStruct dataPatab, XmlRpcStruct dataCatab, XmlRpcStruct dataCotab);
            /// <summary>
            /// A generic entry point: the plot kind is chosen by the plotType string, and all other
            /// inputs travel inside the args struct.
            /// </summary>
            [XmlRpcMethod("plot_handler")]
            XmlRpcStruct PlotHandler(string plotType, XmlRpcStruct args);
        }

        /// <summary>
        /// All of the following methods post to the /env path, including the several that share one
        /// remote method name.
        /// </summary>
        [XmlRpcUrl("http://127.0.0.1:5001/env")]
        public interface IProxyManagerXmlRpcProxy : IXmlRpcProxy
        {
            /// <summary>
            /// The C# default is filled in at the call site, so New_obj() still sends one explicit
            /// string argument, "data-importer". XML-RPC itself has no default arguments.
            /// </summary>
            [XmlRpcMethod("new_obj")]
            string New_obj(string factory_name = "data-importer");
            /// <summary>
            /// Three C# overloads map to the single remote name new_obj. C# picks one by parameter
            /// types, but the server only sees the name and an argument list of 1, 8 or 6 values.
            /// </summary>
            [XmlRpcMethod("new_obj")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            string New_obj(string api_name, string model_name, string path_masproj, XmlRpcStruct dict_data, XmlRpcStruct dict_start_values,
                XmlRpcStruct dict_optim_params, XmlRpcStruct dict_unit_output, XmlRpcStruct dict_data_dose);
            /// <summary>
            /// Five C# methods map to create_obj, sending 9, 7, 7, 5 or 4 arguments. The two
            /// 7-argument forms here and in Create_be_obj have identical shapes: three strings
            /// followed by four structs. On the wire only their values, such as api_name or the
            /// struct keys, set them apart.
            /// </summary>
            [XmlRpcMethod("create_obj")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            string Create_obj(string api_name, string workflow_id, string model_name, string path_masproj, XmlRpcStruct dict_data, XmlRpcStruct dict_start_values,
                XmlRpcStruct dict_optim_params, XmlRpcStruct dict_unit_output, XmlRpcStruct dict_data_dose);
            [XmlRpcMethod("validation_factory_model_pk")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            XmlRpcStruct ValidatePkModelData(string model_name, string path_masproj, XmlRpcStruct dict_data, XmlRpcStruct dict_start_values,
                XmlRpcStruct dict_optim_params, XmlRpcStruct dict_unit_output, XmlRpcStruct dict_data_dose);
            [XmlRpcMethod("new_obj")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            string New_obj(string api_name, string path_masproj, XmlRpcStruct dict_data,
                XmlRpcStruct dict_data_dose,  XmlRpcStruct dict_data_slope_selector, XmlRpcStruct dict_setting_params);

            /// <summary>
            /// Create_be_obj below needs a different C# name because its parameter types match this
            /// overload exactly, and C# cannot overload on parameter names alone.
            /// </summary>
            [XmlRpcMethod("create_obj")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            string Create_obj(string api_name, string workflow_id, string path_masproj, XmlRpcStruct dict_data,
                        XmlRpcStruct dict_data_dose, XmlRpcStruct dict_data_slope_selector, XmlRpcStruct dict_setting_params);
            [XmlRpcMethod("validation_nca")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            XmlRpcStruct ValidateNcaModelData(string path_masproj, XmlRpcStruct dict_data,
               XmlRpcStruct dict_data_dose, XmlRpcStruct dict_data_slope_selector, XmlRpcStruct dict_setting_params);
            [XmlRpcMethod("create_obj")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            string Create_be_obj(string api_name, string workflow_id, string path_masproj, XmlRpcStruct dict_data, XmlRpcStruct dict_fixed_effects, XmlRpcStruct dict_variance_structures, XmlRpcStruct dict_options);
            [XmlRpcMethod("validate_factory_model_be")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            XmlRpcStruct ValidateBeModelData(string path_masproj, XmlRpcStruct dict_data, XmlRpcStruct dict_fixed_effects, XmlRpcStruct dict_variance_structures, XmlRpcStruct dict_options);
            
            [XmlRpcMethod("create_obj")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            string Create_bql_obj(string api_name, string workflow_id, string path_masproj,XmlRpcStruct dict_data,XmlRpcStruct settings);
            [XmlRpcMethod("validation_bql")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            XmlRpcStruct ValidateBqlModelData(string path_masproj, XmlRpcStruct dict_data,XmlRpcStruct setting);

            [XmlRpcMethod("create_obj")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            string Create_split_obj(string api_name, string workflow_id, string path_masproj, XmlRpcStruct dict_data);
            [XmlRpcMethod("validation_split")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            XmlRpcStruct ValidateSplitModelData(string path_masproj, XmlRpcStruct dict_data);
        }
        /// <summary>
        /// The uuid segment is literal text in this attribute; nothing shown substitutes a value
        /// into it. This path is shared with IDataImporterXmlRpcProxy and
        /// IModuleImporterXmlRpcProxy.
        /// </summary>
        [XmlRpcUrl("http://127.0.0.1:5001/env/uuid")]
        public interface IDataExplorationXmlRpcProxy : IXmlRpcProxy
        {
            [XmlRpcMethod("data_exploration")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            XmlRpcStruct DataExploration(XmlRpcStruct dict_data, string path_masproj, string file_uuid, XmlRpcStruct dict_var_names);
        }
        [XmlRpcUrl("http://127.0.0.1:5001/env/uuid")]
        public interface IDataImporterXmlRpcProxy : IXmlRpcProxy
        {
            /// <summary>
            /// The ints go out as XML-RPC i4 values, so they must fit in Int32. The header default
            /// "infer" is sent explicitly whenever a caller omits it.
            /// </summary>
            [XmlRpcMethod("read_csv")]
            XmlRpcStruct ReadCsv(string filePath, string na_values, int startrows, int nrows, int unit_row, string sep, string header="infer");
            [XmlRpcMethod("get_unit_row")]
            XmlRpcStruct GetUnitRow(string filePath, string header="infer");
            [XmlRpcMethod("validate_unit_row")]
            XmlRpcStruct ValidateUnitRow(string filePath, int unit_row, string sep, string header = "infer");
            [XmlRpcMethod("import_to_masproj")]
            XmlRpcStruct Import2Masproj(string projFilePath, string tempFolderPath, string uuid);
            /// <summary>
            /// Takes only a column name and a value, with no file or uuid, so it relies on whatever
            /// dataset the server currently holds for this endpoint.
            /// </summary>
            [XmlRpcMethod("update_dtype")]
            XmlRpcStruct UpdateDtype(string columnName, string dtype);
            [XmlRpcMethod("update_unit")]
            XmlRpcStruct UpdateUnit(string columnName, string unit);
            [XmlRpcMethod("get_info_from_data_id")]
            XmlRpcStruct GetInfoFromDataId(string projFilePath, string uuid);
            [XmlRpcMethod("check_dtype")]
            XmlRpcStruct CheckDtype();
        }

        [XmlRpcUrl("http://127.0.0.1:5001/stats")]
        public interface IFormulaXmlRpcProxy : IXmlRpcProxy
        {
            [XmlRpcMethod("validate_input")]
            XmlRpcStruct ValidateInput(string input_str, string input_type, string[] column_names);
        }
        /// <summary>
        /// This path is shared with IImportModuleRpcProxy. Keeping two interfaces on one URL
        /// changes only how the C# methods are grouped, not where the calls go.
        /// </summary>
        [XmlRpcUrl("http://127.0.0.1:5001/task-progress")]
        public interface ITaskProgressXmlRpcProxy : IXmlRpcProxy
        {
            [XmlRpcMethod("task_progress")]
            XmlRpcStruct GetTaskProgress();
        }
        [XmlRpcUrl("http://127.0.0.1:5001/task-progress")]
        public interface IImportModuleRpcProxy : IXmlRpcProxy
        {
            [XmlRpcMethod("dravolio_version_set")]
            XmlRpcStruct SetDravolioVersion(string version);
            /// <summary>
            /// This is the only method here typed as a plain Boolean rather than a struct or
            /// string. The server's reply must be an XML-RPC boolean to deserialize into it.
            /// </summary>
            [XmlRpcMethod("check_env_is_active")]
            Boolean CheckEnvIsActive();
            [XmlRpcMethod("import_module_to_env")]
            XmlRpcStruct ImportModule(string moduleName, string licensePath);
        }

        /// <summary>
        /// Shares the /env/uuid path with the data importer and exploration contracts.
        /// </summary>
        [XmlRpcUrl("http://127.0.0.1:5001/env/uuid")]
        public interface IModuleImporterXmlRpcProxy : IXmlRpcProxy
        {
            [XmlRpcMethod("fetch_params")]
            XmlRpcStruct FetchParams();
            [XmlRpcMethod("get_module_name")]
            XmlRpcStruct GetModuleName();
            /// <summary>
            /// Each string[] is sent as an XML-RPC array of strings; n_dose is sent as an int.
            /// </summary>
            [XmlRpcMethod("new_file_dose_from_model")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            XmlRpcStruct NewFileDoseFromModel(string path_csv, string path_masproj, string data_id, string[] sort, string model,
                int n_dose, string[] stratify_on, string mode);
            [XmlRpcMethod("new_file_start_value_from_model")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            XmlRpcStruct NewFileStartValue(string path_csv, string path_masproj, string data_id, string[] sort, string model,
                string[] stratify_on, string mode);
            [XmlRpcMethod("fit_rpc")]
            XmlRpcStruct FitRpc();
            /// <summary>
            /// The remote name update is shared by Update with 7 arguments, Update with 5, UpdateBe
            /// with 5, UpdateBql with 3 and UpdateSplit with 2. Update(5) and UpdateBe have the
            /// same shape, a string followed by four structs, so only their values distinguish
            /// them.
            /// </summary>
            [XmlRpcMethod("update")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            XmlRpcStruct Update(string model_name, string path_masproj, XmlRpcStruct dict_data, XmlRpcStruct dict_start_values, XmlRpcStruct dict_optim_params, XmlRpcStruct dict_unit_output, XmlRpcStruct dict_data_dose);
            [XmlRpcMethod("summary_rpc")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            XmlRpcStruct SummeryRpc(string tmp_dir, string path_masproj, string file_uuid, string cell_farmat);
            [XmlRpcMethod("get_module_type")]
            XmlRpcStruct GetModuleType();
            [XmlRpcMethod("new_file_dose")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            XmlRpcStruct NewFileDose(string path_csv, string path_masproj, string data_id, string admin_type, string[] sort, string[] stratify_on, string mode);
            /// <summary>
            /// Compute takes no arguments, so it acts on whatever state earlier calls such as
            /// Update left on the server.
            /// </summary>
            [XmlRpcMethod("compute")]
            XmlRpcStruct Compute();
            [XmlRpcMethod("new_file_slope_selector_data")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            XmlRpcStruct NewFileSlope(string path_csv, string path_masproj, string data_id, string slope_graph_id, string[] sort, string time_var_name);
            [XmlRpcMethod("slope_selector_figure")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            XmlRpcStruct SlopeSelectorFigure(string path_masproj, string data_id, string graph_id, string[] sort, string time_var_name, string dv_var_name);
            [XmlRpcMethod("update_slope_selector_figure_by_slope_data")]
            XmlRpcStruct UpdateSlopeSelectorFigureBySlopeData(string slope_graph_id, string slope_file_path);
            [XmlRpcMethod("update")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            XmlRpcStruct Update(string path_masproj, XmlRpcStruct dict_data, XmlRpcStruct dict_data_dose, XmlRpcStruct dict_data_slope_selector, XmlRpcStruct dict_setting_params);
            [XmlRpcMethod("nca_result_to_file")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            XmlRpcStruct NcaResultToFile(string tmp_dir, string path_masproj, string file_uuid, string cell_farmat);
            [XmlRpcMethod("update")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            XmlRpcStruct UpdateBe(string path_masproj, XmlRpcStruct dict_data, XmlRpcStruct dict_fixed_effects,XmlRpcStruct dict_variance_structures, XmlRpcStruct dict_options);
            [XmlRpcMethod("get_supported_structures")]
            XmlRpcStruct GetSupportedStructures();
            [XmlRpcMethod("get_categorical_levels")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            XmlRpcStruct GetCategoricalLevels(string path_masproj, string uuid, string[] columnNames);
            [XmlRpcMethod("update")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            XmlRpcStruct UpdateBql(string path_masproj, XmlRpcStruct dict_data, XmlRpcStruct settings);
            [XmlRpcMethod("process_bql_data")]
            XmlRpcStruct ProcessBqlData();
            [XmlRpcMethod("bql_result_to_file")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            XmlRpcStruct BqlResultToFile(string tmp_dir, string path_masproj, string file_uuid, string cell_farmat);
            [XmlRpcMethod("update")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            XmlRpcStruct UpdateSplit(string path_masproj, XmlRpcStruct dict_data);
            [XmlRpcMethod("split_data")]
            XmlRpcStruct ProcessSplitData();
            [XmlRpcMethod("split_result_to_file")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            XmlRpcStruct SpliteResultToFile(string tmp_dir, string path_masproj, string file_uuid, string cell_farmat);
            [XmlRpcMethod("get_be_crossover_study_design")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            XmlRpcStruct GetIsCrossoverStudyDesign(string path_masproj, XmlRpcStruct dict_data);
            [XmlRpcMethod("json_serialize")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            XmlRpcStruct JsonSerialize(string path_masproj,string workflowId);
            [XmlRpcMethod("deserialize")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            XmlRpcStruct JsonDeserialize(string path_masproj, string workflowId);
            [XmlRpcMethod("diagnostic_plot")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            XmlRpcStruct DiagnosticPlot(string path_masproj,string plotId, string plotType, XmlRpcStruct plotArgs);
        }
        /// <summary>
        /// Endpoint for the two PsN result exporters; neither method carries the mutex attribute.
        /// </summary>
        [XmlRpcUrl("http://127.0.0.1:5001/psn-process")]
        public interface IPsNProcessXmlRpcProxy : IXmlRpcProxy
        {
            [XmlRpcMethod("export_vpc_results_to_csv")]
            XmlRpcStruct ExportVpcResultsToCsv(string vpcResultsFile, string vpcBinsFile, string exportPath);
            [XmlRpcMethod("psn_bootstrap_result_handler")]
            XmlRpcStruct PsnBootstrapResultHandler(string vpcResultDir, string fileFullPath);
        }
        /// <summary>
        /// GetUtilsProxy replaces this URL at runtime with one built from Common.EbtPort, keeping
        /// the same /utils path.
        /// </summary>
        [XmlRpcUrl("http://127.0.0.1:5001/utils")]
        public interface IUtilsXmlRpcProxy : IXmlRpcProxy
        {
            [XmlRpcMethod("unit_check")]
            XmlRpcStruct CheckUnit(string unit);
            [XmlRpcMethod("update_json_dtypes")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            XmlRpcStruct UpdateDataInfoJsonDtypes(string path_masproj, string csvFilePath);
            [XmlRpcMethod("load_config")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            XmlRpcStruct LoadDataConfig(string path_masproj, string uuid);
            [XmlRpcMethod("upgrade_masproj")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            XmlRpcStruct UpgradeMasproj(string path_masproj);
            [XmlRpcMethod("copy_data_into_masproj")]
            [MutexDecoratorCreator.MutexDecoratorMethod]
            XmlRpcStruct CopyDataIntoMasproj(string temfileDir, string path_masproj, string uuid, string suffix);
        }

        #region Creator

        /// <summary>
        /// Timeout in milliseconds: 3,600,000 = 60 × 60 × 1000, which is one hour. Every factory
        /// below reads this one static value.
        /// </summary>
        private static int timeout = 3600000;
        
        /// <summary>
        /// Each factory call builds a new proxy; none is cached. The plot, PsN, proxy-manager,
        /// importer, exploration, module, formula, task-progress and import-module factories all
        /// follow this same pattern.
        /// </summary>
        public static IPlotXmlRpcProxy GetProxy()
        {
            var obj = XmlRpcProxyGen.Create<IPlotXmlRpcProxy>();
            // Create receives only the generated proxy's Type, so the object that gets configured
            // and returned is the one Create produces, not obj. If that object does not implement
            // the interface, the cast throws InvalidCastException.
            var proxy = (IPlotXmlRpcProxy)MutexDecoratorCreator.Create(obj.GetType());
            // Timeout comes from IXmlRpcProxy. It must be set on the returned object, because that
            // object is the one callers use.
            proxy.Timeout = timeout;
            return proxy;
        }
        public static IPsNProcessXmlRpcProxy GetPsNProcessPProxy()
        {
            var obj = XmlRpcProxyGen.Create<IPsNProcessXmlRpcProxy>();
            var proxy = (IPsNProcessXmlRpcProxy)MutexDecoratorCreator.Create(obj.GetType());
            proxy.Timeout = timeout;
            return proxy;
        }
        public static IProxyManagerXmlRpcProxy GetProxyManagerProxy()
        {
            var obj = XmlRpcProxyGen.Create<IProxyManagerXmlRpcProxy>();
            var proxy = (IProxyManagerXmlRpcProxy)MutexDecoratorCreator.Create(obj.GetType());
            proxy.Timeout = timeout;
            return proxy;
        }
        public static IDataImporterXmlRpcProxy GetDataImporterProxy()
        {
            var obj = XmlRpcProxyGen.Create<IDataImporterXmlRpcProxy>();
            var proxy = (IDataImporterXmlRpcProxy)MutexDecoratorCreator.Create(obj.GetType());
            proxy.Timeout = timeout;
            return proxy;
        }
        public static IDataExplorationXmlRpcProxy GetDataExplorationProxy()
        {
            var obj = XmlRpcProxyGen.Create<IDataExplorationXmlRpcProxy>();
            var proxy = (IDataExplorationXmlRpcProxy)MutexDecoratorCreator.Create(obj.GetType());
            proxy.Timeout = timeout;
            return proxy;
        }

        public static IModuleImporterXmlRpcProxy GetModuleImporterProxy()
        {
            var obj = XmlRpcProxyGen.Create<IModuleImporterXmlRpcProxy>();
            var proxy = (IModuleImporterXmlRpcProxy)MutexDecoratorCreator.Create(obj.GetType());
            proxy.Timeout = timeout;
            return proxy;
        }
        public static IUtilsXmlRpcProxy GetUtilsProxy()
        {
            var obj = XmlRpcProxyGen.Create<IUtilsXmlRpcProxy>();
            var proxy = (IUtilsXmlRpcProxy)MutexDecoratorCreator.Create(obj.GetType());
            proxy.Timeout = timeout;
            proxy.Url = "http://127.0.0.1:" + Common.EbtPort + "/utils";
            return proxy;
        }
        /// <summary>
        /// Same pattern as GetProxy, yielding a proxy for the /stats endpoint.
        /// </summary>
        public static IFormulaXmlRpcProxy GetFromulaProxy()
        {
            var obj = XmlRpcProxyGen.Create<IFormulaXmlRpcProxy>();
            var proxy = (IFormulaXmlRpcProxy)MutexDecoratorCreator.Create(obj.GetType());
            proxy.Timeout = timeout;
            return proxy;
        }
        public static ITaskProgressXmlRpcProxy GetTaskProgressProxy()
        {
            var obj = XmlRpcProxyGen.Create<ITaskProgressXmlRpcProxy>();
            var proxy = (ITaskProgressXmlRpcProxy)MutexDecoratorCreator.Create(obj.GetType());
            proxy.Timeout = timeout;
            return proxy;
        }

        /// <summary>
        /// Same pattern as GetProxy; the result shares the /task-progress URL with
        /// GetTaskProgressProxy.
        /// </summary>
        public static IImportModuleRpcProxy GetImportModuleProxy()
        {
            var obj = XmlRpcProxyGen.Create<IImportModuleRpcProxy>();
            var proxy = (IImportModuleRpcProxy)MutexDecoratorCreator.Create(obj.GetType());
            proxy.Timeout = timeout;
            return proxy;
        }
        /// <summary>
        /// Blocks until the server answers /version with a non-empty body, then returns the first
        /// five characters of that body.
        /// </summary>
        public static string GetEbtVersion()
        {
            string output = null;
            // The port is fixed at 5001 here and does not follow Common.EbtPort.
            var url = "http://127.0.0.1:5001/version";

            // The only exit is the break after a non-empty read. While the server is down, the
            // loop retries back-to-back with no delay and never gives up.
            do
            {
                // A failed connect, a non-success status (which GetResponse raises as
                // WebException) or a read error all land in the empty catch, which starts the next
                // attempt.
                try
                {
                    var request = WebRequest.Create(url);
                    request.Method = "GET";
                    var webResponse = (HttpWebResponse)request.GetResponse();
                    var webStream = webResponse.GetResponseStream();
                    var responseReader = new StreamReader(webStream, Encoding.UTF8);
                    output = responseReader.ReadToEnd();
                    if (!string.IsNullOrEmpty(output))
                    {
                        // Keeps only the first five characters. For example, a body of "1.4.2\n"
                        // becomes "1.4.2".
                        output = output.Substring(0, 5);
                        break;
                    }
                }
                catch (Exception)
                {

                }
            }
            while (true);
            // Reached only through the break, so output is non-empty here.
            return output;
        }

        #endregion


        /// <summary>
        /// True only when the struct is non-null, has a "status" key and that status equals 0. The
        /// checks short-circuit in order, so the indexer and cast run only after the null check and
        /// ContainsKey have passed.
        /// </summary>
        public static bool ValidateXmlRpcResult(XmlRpcStruct xmlRpcStruct)
        {
            // The (int) cast unboxes, so status must arrive as an XML-RPC int. A double or string
            // value throws InvalidCastException instead of returning false.
            if (xmlRpcStruct == null || !xmlRpcStruct.ContainsKey("status") || (int)xmlRpcStruct["status"] != 0)
            {
                return false;
            }
            return true;
        }
    }
}
