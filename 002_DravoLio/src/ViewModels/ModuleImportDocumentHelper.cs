using CommonServiceLocator;
using CookComputing.XmlRpc;
using DravoLio.Managers;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Handlers;
using DravoLio.Utilities.Helpers;
using DravoLio.Views.Pojo.ProjectExplorer;
using GalaSoft.MvvmLight.Threading;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;

namespace DravoLio.ViewModels
{
    /// <summary>
    /// Work shared by the module documents (PK, NCA, BE, BQL, Split): the source prompt of a
    /// chosen dataset, the column-to-parameter mapping panes, the workflow node in the project
    /// explorer and the results shown after a run.
    /// </summary>
    internal static class ModuleImportDocumentHelper
    {
        /// <summary>
        /// Names of the node and its ancestors below the project root, joined by " > ", e.g.
        /// "数据 > dataset" or "分析轨迹 > workflow > table". Nodes without a name are left out.
        /// </summary>
        public static string GetSourcePromptOfProjectPojo(ProjectPojo pojo)
        {
            List<string> names = new List<string>();
            for (ProjectPojo node = pojo; node != null && node.Parent != null; node = node.Parent)
            {
                if (!string.IsNullOrEmpty(node.Name))
                {
                    names.Insert(0, node.Name);
                }
            }
            return string.Join(" > ", names);
        }

        /// <summary>
        /// Rebuilds the mapping panes for the columns of a dataset: one row per column, each with a
        /// copy of the radios listed under mapListKey, the "none" radio selected. The mapping saved
        /// in section["dict_var_names"] is selected again; when there is none, the columns are
        /// mapped automatically by their headers. The validate delegate is set last, so neither
        /// step asks the user anything.
        /// </summary>
        public static void InitMappingDoseItemPanes(string dataId, string mapListKey, ref JObject section,
            ObservableCollection<ModuleMapParam> mapParams, ObservableCollection<MappingItemObject> panes,
            RadioInfo.ValidateBeforeChangeValue validate, Dictionary<string, ObservableCollection<RadioInfo>> defaultRadios,
            ModuleAutoMappingHelper.MapKey mapKey = ModuleAutoMappingHelper.MapKey.Default)
        {
            panes.Clear();
            if (!defaultRadios.ContainsKey(mapListKey))
            {
                return;
            }
            string throwMessage = string.Empty;
            List<DataInfo> dataInfos = DataInfoHelper.GetDataInfosByDataId(EnvironmentManager.ZipFilePath, dataId, ref throwMessage);
            if (!string.IsNullOrEmpty(throwMessage))
            {
                ViewModelBase.ThrowExceptionDialog(throwMessage);
                return;
            }
            if (!(section["dict_var_names"] is JObject))
            {
                section["dict_var_names"] = new JObject();
            }
            bool hasMapping = ((JObject)section["dict_var_names"]).HasValues;

            List<RadioInfo> allRadios = new List<RadioInfo>();
            foreach (DataInfo dataInfo in dataInfos)
            {
                string unit = dataInfo.Unit == null || dataInfo.Unit == "None" ? "" : dataInfo.Unit;
                ObservableCollection<RadioInfo> rowRadios = new ObservableCollection<RadioInfo>();
                foreach (RadioInfo defaultRadio in defaultRadios[mapListKey])
                {
                    RadioInfo radio = new RadioInfo(defaultRadio.GroupName, defaultRadio.Key, unit, defaultRadio.Key == "none");
                    rowRadios.Add(radio);
                    allRadios.Add(radio);
                }
                MappingItemObject mappingItemObject = new MappingItemObject(dataInfo.Name, unit, rowRadios);
                foreach (RadioInfo radio in rowRadios)
                {
                    radio.SetHorizontalRadioInfos(rowRadios);
                    radio.SetModuleMapParam(mapParams);
                    radio.SetMappingItemObject(mappingItemObject);
                }
                panes.Add(mappingItemObject);
            }
            foreach (RadioInfo radio in allRadios)
            {
                radio.SetVerticalRadioInfos(new ObservableCollection<RadioInfo>(allRadios.Where(r => r.Key == radio.Key)));
            }
            // The "none" radios get the JSON first: restoring a selection clears the "none" radio
            // of its row, and that radio reads the JSON when it changes.
            foreach (RadioInfo radio in allRadios.Where(r => r.Key == "none"))
            {
                radio.SetJsonData(section);
            }
            foreach (RadioInfo radio in allRadios.Where(r => r.Key != "none"))
            {
                radio.SetJsonData(section);
            }
            if (!hasMapping)
            {
                ModuleAutoMappingHelper.AutoMapMappingItemPanes(panes, mapKey);
            }
            foreach (RadioInfo radio in allRadios)
            {
                radio.SetValidateDelegate(validate);
            }
        }

        /// <summary>
        /// Puts the saved workflow into the project explorer. A workflow not yet in the project
        /// becomes a new node under "分析轨迹", with the masjson file name as its ID, the document
        /// header as its name and a new results ID; pojo then refers to it. An existing one gets
        /// the resources and its verification is computed again. The project nodes are saved.
        /// </summary>
        public static void UpdateWorkflowNode(string masjsonFileName, ref WorkflowPojo pojo, Dictionary<string, string> resources,
            Algorithm algorithm, IModuleImportDocument_Module module)
        {
            ProjectExplorerViewModel projectExplorer = ServiceLocator.Current.GetInstance<ProjectExplorerViewModel>();
            string workflowId = Path.GetFileNameWithoutExtension(masjsonFileName);
            WorkflowPojo workflow = projectExplorer.FindWorkflowPojoById(workflowId) as WorkflowPojo;
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                string verification = projectExplorer.GetWorkflowVerification(workflowId, resources);
                if (workflow == null)
                {
                    string name = module.DocumentViewModel != null && !string.IsNullOrEmpty(module.DocumentViewModel.Header)
                        ? module.DocumentViewModel.Header : algorithm.Name;
                    workflow = new WorkflowPojo();
                    workflow.ID = workflowId;
                    workflow.Name = LinqToXmlHelper.CheckWorkFlowName(projectExplorer.ProjectItems, name);
                    workflow.Algorithm = algorithm.Key;
                    workflow.Verification = verification;
                    workflow.CreateTime = LinqToXmlHelper.GetCurrentTime();
                    workflow.ModifyTime = LinqToXmlHelper.GetCurrentTime();
                    workflow.ResourcesDic = resources;
                    workflow.Results.ID = Guid.NewGuid().ToString();
                    workflow.Results.CreateTime = LinqToXmlHelper.GetCurrentTime();
                    workflow.Results.ModifyTime = LinqToXmlHelper.GetCurrentTime();
                    foreach (ProjectPojo project in projectExplorer.ProjectItems)
                    {
                        WorkflowsPojo workflows = project.Child.OfType<WorkflowsPojo>().FirstOrDefault();
                        if (workflows != null)
                        {
                            ProjectExplorerViewModel.AddProjectNode(workflow, workflows);
                            break;
                        }
                    }
                }
                else
                {
                    workflow.ResourcesDic = resources;
                    workflow.Verification = verification;
                    workflow.ModifyTime = LinqToXmlHelper.GetCurrentTime();
                    workflow.RefreshSelf();
                    ProjectExplorerViewModel.SaveProjectNodes();
                }
            });
            pojo = workflow;
        }

        /// <summary>
        /// Called on the worker thread after a run. The result tables named in the reply become
        /// the result nodes of the workflow ("results ID@index"), the results take the workflow's
        /// verification, and the result is shown as the global options ask (html in the output
        /// pane, xlsx as a document). PK and NCA runs also get their diagnostic plots. A reply
        /// without results is thrown, so the module's MakeModel shows it and reports the run as
        /// failed.
        /// </summary>
        public static void UpdateUIAfterMakeModel(WorkflowPojo pojo, XmlRpcStruct result, IModuleImportDocument_Module module, ModuleType type)
        {
            if (!XmlRpcHandler.ValidateXmlRpcResult(result))
            {
                Hashtable message = result == null ? null : result["message"] as Hashtable;
                string msg = message == null ? null : message[Thread.CurrentThread.CurrentUICulture.Name.Replace("-", "_")] as string;
                throw new Exception(string.IsNullOrEmpty(msg) ? "Fail to validate XmlRpcResult" : msg);
            }
            string[] tables = result.ContainsKey("tables") ? result["tables"] as string[] : null;
            ProjectExplorerViewModel projectExplorer = ServiceLocator.Current.GetInstance<ProjectExplorerViewModel>();
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                foreach (ProjectPojo oldResult in pojo.Results.Child.ToList())
                {
                    pojo.Results.Child.Remove(oldResult);
                    pojo.Child.Remove(oldResult);
                }
                if (tables != null)
                {
                    for (int i = 0; i < tables.Length; i++)
                    {
                        ResultPojo resultPojo = new ResultPojo { ID = pojo.Results.ID + "@" + i, Name = tables[i] };
                        ProjectExplorerViewModel.AddProjectNodeWithoutSaveHandler(resultPojo, pojo.Results);
                        ProjectExplorerViewModel.AddProjectNodeWithoutSaveHandler(resultPojo, pojo);
                    }
                }
                pojo.Verification = projectExplorer.GetWorkflowVerification(pojo.ID, pojo.ResourcesDic);
                pojo.Results.Verification = pojo.Verification;
                pojo.ModifyTime = LinqToXmlHelper.GetCurrentTime();
                pojo.Results.ModifyTime = LinqToXmlHelper.GetCurrentTime();
                pojo.RefreshSelf();
                ProjectExplorerViewModel.SaveProjectNodes();

                GlobalOptionsViewModel globalOptions = ServiceLocator.Current.GetInstance<GlobalOptionsViewModel>();
                if (globalOptions.SelectedWorkflowDisplayMode == "html")
                {
                    string htmlFile = Common.AllTempDirectory + pojo.Results.ID + ".html";
                    ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, "data/" + pojo.Results.ID + ".html", htmlFile);
                    ServiceLocator.Current.GetInstance<FilesViewModel>().FilesAddress = htmlFile + "#table1";
                    ServiceLocator.Current.GetInstance<OutputViewModel>().ListPaneSelected = true;
                }
                else if (globalOptions.SelectedWorkflowDisplayMode == "xlsx")
                {
                    ServiceLocator.Current.GetInstance<DocumentUIDispatcher>().OpenProjectPojoFile(pojo, true);
                }

                if (type == ModuleType.PK)
                {
                    ServiceLocator.Current.GetInstance<PlotsViewModel>().CreateDiagnosticPlot(pojo.ID, "pk");
                }
                else if (type == ModuleType.NCA)
                {
                    ServiceLocator.Current.GetInstance<PlotsViewModel>().CreateDiagnosticPlot(pojo.ID, "nca");
                }
            });
        }
    }
}
