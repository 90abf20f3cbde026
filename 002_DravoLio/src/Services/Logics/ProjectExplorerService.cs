// Ignore Spelling: Dravolio Xml

using CookComputing.XmlRpc;
using DravoLio.Managers;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Handlers;
using DravoLio.Utilities.Helpers;
using DravoLio.ViewModels;
using DravoLio.Views.Pojo.ProjectExplorer;
using NLog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Telerik.Windows.Controls;
using static NGettext.Wpf.Translation;

namespace DravoLio.Services.Logics
{
    /// <summary>
    /// Reads and writes the project-explorer tree. InitTreeView turns manifest.xml and assets.xml
    /// from the project archive into ProjectPojo nodes, and UpdateTreeView writes such a tree back
    /// into both files. DataExploration sends a column mapping to a local XML-RPC service. The
    /// class holds no state of its own beyond the logger. Every call reads EnvironmentManager and
    /// Common when it runs, so results follow the current archive path and environment mode.
    /// </summary>
    public class ProjectExplorerService : IProjectExplorerService
    {
        /// <summary>
        /// A shared static logger. Most catch blocks log the stack trace before they rethrow or
        /// return. GetAssetWebpage logs only the message.
        /// </summary>
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        #region Construction and Init

        /// <summary>
        /// Nothing is read here. Because paths and modes are looked up inside each method, an
        /// instance can exist before any project is opened.
        /// </summary>
        public ProjectExplorerService()
        {
            // Do nothing
        }

        #endregion Construction and Init

        /// <summary>
        /// Appends a new ext-workflow child to element with a fresh uuid, the full path as
        /// abs-path, and the bare file name as both name and rel-path. For "C:\runs\run1.mod", name
        /// and rel-path become "run1.mod". Each time attribute comes from its own GetCurrentTime
        /// call, and an empty assets child is added. InitTreeView reads back only the attributes,
        /// not the assets child.
        /// </summary>
        private static void InsertExtWorkflowNode(XElement element, string modelFilePath)
        {
            element.Add(new XElement("ext-workflow",
                new XAttribute("id", LinqToXmlHelper.GetNewUuid()),
                new XAttribute("name", Path.GetFileName(modelFilePath)),
                new XAttribute("abs-path", modelFilePath),
                new XAttribute("rel-path", Path.GetFileName(modelFilePath)),
                new XAttribute("create-time", LinqToXmlHelper.GetCurrentTime()),
                new XAttribute("modify-time", LinqToXmlHelper.GetCurrentTime()),
                new XElement("assets")));
        }

        /// <summary>
        /// Rewrites the path-derived attributes and modify-time on an existing ext-workflow
        /// element, keeping its id and create-time. The element must already carry name, abs-path,
        /// rel-path and modify-time. Attribute returns null for a missing one, and calling SetValue
        /// on it throws NullReferenceException.
        /// </summary>
        private static void UpdateExtWorkflowNode(XElement element, string modelFilePath)
        {
            element.Attribute("name").SetValue(Path.GetFileName(modelFilePath));
            element.Attribute("abs-path").SetValue(modelFilePath);
            element.Attribute("rel-path").SetValue(Path.GetFileName(modelFilePath));
            element.Attribute("modify-time").SetValue(LinqToXmlHelper.GetCurrentTime());
        }

        #region Common

        /// <summary>
        /// Reads masdataFile, an XML document with info and columns sections, and builds two
        /// structs from it: argument (data path plus info pairs) and capability (the column roles).
        /// It then calls the remote eda method. The server's struct is returned as-is. Any failure,
        /// including a malformed masdataFile, is caught and turned into a struct whose only key is
        /// "exception", so callers must check for that key rather than expect a throw.
        /// </summary>
        public XmlRpcStruct DataExploration(string dataFile, string masdataFile)
        {
            try
            {
                // Request XML-RPC data exploration service
                var dataExplorationProxy = XmlRpcHandler.GetDataExplorationProxy();
                // The endpoint URL is rebuilt on every call from Common.EbtPort on the loopback
                // address. A port change therefore takes effect on the next request without
                // recreating the proxy.
                var ebtPort = Common.EbtPort;
                dataExplorationProxy.Url = $"http://127.0.0.1:{ebtPort}/eda";

                // Read CSV file path && user input.
                var dravolioDataDoc = LinqToXmlHelper.Load(masdataFile);
                // Both info and columns must exist under the root. Element returns null for a
                // missing one, and the foreach below then throws, which ends up as the "exception"
                // struct.
                var dataInfoElement = dravolioDataDoc.Root.Element("info");
                var columnsElement = dravolioDataDoc.Root.Element("columns");

                // Construct XML-RPC arguments
                var argument = new XmlRpcStruct();
                // dataInfo is put into argument before it is filled. Because XmlRpcStruct is a
                // Hashtable reference, the pairs added in the loop below still reach the request.
                var dataInfo = new XmlRpcStruct();
                argument.Add("data_path", dataFile);
                argument.Add("data_info", dataInfo);

                // capability maps each single role to one column name. The three lists gather the
                // columns whose mapping can apply to many columns at once.
                var capability = new XmlRpcStruct();
                var continousCovariates = new List<string>();
                var categricalCovariates = new List<string>();
                var ignores = new List<string>();

                // Each info child adds its key and value as strings. A repeated key makes
                // Hashtable.Add throw, and a child without key or value gives a
                // NullReferenceException; both end in the "exception" struct.
                foreach (var dataInfoItemElement in dataInfoElement.Elements())
                {
                    dataInfo.Add(dataInfoItemElement.Attribute("key").Value, dataInfoItemElement.Attribute("value").Value);
                }

                // Every column needs mapping and name attributes. A "None" column is dropped
                // entirely. The three multi-column mappings go to their lists, and every other
                // mapping value counts as a role.
                foreach (var columnElement in columnsElement.Elements())
                {
                    var mapping = columnElement.Attribute("mapping").Value;
                    // For example, a column "SUBJ" with mapping "ID" becomes capability["id"] =
                    // "SUBJ". A second column with the same role makes Add throw, so each role may
                    // be held by at most one column. The comparisons are case-sensitive, so
                    // "Ignore" is not caught by the ignore branch and is treated as a role.
                    if (mapping != "None" && mapping != "categorical_covariate" && mapping != "continous_covariate" && mapping != "ignore")
                    {
                        // Lowercasing makes the role keys case-insensitive, so mappings "DV" and
                        // "dv" on two columns collide and throw.
                        capability.Add(mapping.ToLower(), columnElement.Attribute("name").Value);
                    }
                    else if (mapping == "categorical_covariate")
                    {
                        categricalCovariates.Add(columnElement.Attribute("name").Value);
                    }
                    else if (mapping == "continous_covariate")
                    {
                        continousCovariates.Add(columnElement.Attribute("name").Value);
                    }
                    else if (mapping == "ignore")
                    {
                        ignores.Add(columnElement.Attribute("name").Value);
                    }
                }

                // Indexer assignment rather than Add sets these three keys even when a lowercased
                // role already used the name, as "Ignore" would. The lists become string arrays.
                // An empty list still becomes an empty array, so all three keys are present in
                // every request.
                capability["categorical_covariate"] = categricalCovariates.ToArray();
                capability["continous_covariate"] = continousCovariates.ToArray();
                capability["ignore"] = ignores.ToArray();

                // The server receives the data arguments, the current project archive path, a uuid
                // newly made for this request, and the role map.
                return dataExplorationProxy.DataExploration(argument, EnvironmentManager.ZipFilePath, LinqToXmlHelper.GetNewUuid(), capability);
            }
            catch (Exception ex)
            {
                // Only the stack trace is logged here. The message itself goes back to the caller
                // inside the returned struct.
                _logger.Error(ex.StackTrace);

                return new XmlRpcStruct { { "exception", ex.Message } };
            }
        }

        /// <summary>
        /// Get lst file path by mod file path.
        /// </summary>
        /// <param name="modFilePath"></param>
        /// <returns>lst file path</returns>
        public string GetLstPathByModelPath(XDocument assetsDocument, string modFilePath)
        {
            // Works on the assets document the caller supplies, not on the one GetAssets opens
            // from the archive. It returns an empty string when no lst refers to modFilePath.
            return GetLstAssetsByModelPath(assetsDocument, modFilePath);
        }

        /// <summary>
        /// Looks under external/nonmem/results for the first lst whose model_abs_path exactly
        /// equals keyFilePath (ordinal, case-sensitive) and resolves its file path through the
        /// helper. Both an empty results element and no match give string.Empty. A document without
        /// the external, nonmem or results chain throws NullReferenceException, and so does an lst
        /// that lacks model_abs_path.
        /// </summary>
        private static string GetLstAssetsByModelPath(XDocument assetDocument, string keyFilePath)
        {
            var filePath = string.Empty;
            var sourceLstElement = assetDocument.Root.Element("external").Element("nonmem").Element("results");
            if (sourceLstElement.HasElements)
            {
                // The filter is lazy. The count check and FirstOrDefault below each run it, and
                // the first match in document order is the one used.
                var sourceLst = sourceLstElement.Elements("lst").Where((attach) =>
                    attach.Attribute("model_abs_path").Value == keyFilePath).Select(lst => lst);
                if (sourceLst.Count() > 0)
                {
                    filePath = LinqToXmlHelper.GetRealPathWithElementAttrs(sourceLst.FirstOrDefault());
                }
            }
            return filePath;
        }

        #endregion Common

        #region Init&Update TreeView

        #region Init TreeView

        /// <summary>
        /// Builds the explorer tree. The root is labelled by mode, a Data node is added in Project
        /// mode only, and a Workflows node is always added. The manifest is read once and the asset
        /// index (plots, lsts, tables, webpages) is loaded once by GetAssets. Assets are then
        /// attached to each node by comparing attach type, attribute and key. Any exception is
        /// logged and rethrown, so the caller never receives a partial tree.
        /// </summary>
        public ProjectPojo InitTreeView()
        {
            ProjectPojo rootProject = null;
            AssetsPojo assets = null;
            try
            {
                // Read project manifest xml file
                var manifestDoc = ProjectHelper.GetInstance().Open(EnvironmentManager.ZipFilePath, "manifest.xml");
                // Initializes the list of all asset(s) based on the project file path
                assets = GetAssets();

                rootProject = new ProjectPojo();

                // Global mode uses a fixed translated label. Project mode uses the archive file
                // name without extension, so "D:\p\study1.masproj" gives "study1".
                if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Global)
                {
                    rootProject.Name = _("全局");
                }
                else
                {
                    rootProject.Name = Path.GetFileNameWithoutExtension(EnvironmentManager.ZipFilePath);
                }

                DataPojo data = null;
                // The Data node exists only in Project mode, so a Global-mode tree holds nothing
                // but the Workflows node.
                if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
                {
                    // Create Project's data node for project tree
                    data = new DataPojo();
                    data.Name = _("数据");

                    // Get data node in project manifest xml file
                    var dataElement = manifestDoc.Root.Element("project").Element("data");

                    // If data node has child nodes
                    if (dataElement.HasElements)
                    {
                        // Data node search
                        foreach (var item in dataElement.Elements())
                        {
                            // Original dataset(s)
                            if (item.Name.ToString().Equals("dataset"))
                            {
                                // Construct a dataset node
                                var dataset = new DatasetPojo();
                                // Dataset id and name are required. Missing create or modify times
                                // are filled with the current time, and UpdateTreeView later
                                // writes these filled values back, so they become permanent on the
                                // next save.
                                dataset.ID = item.Attribute("id").Value;
                                dataset.Name = item.Attribute("name").Value;
                                if (item.Attribute("create-time") != null)
                                {
                                    dataset.CreateTime = item.Attribute("create-time").Value;
                                }
                                else
                                {
                                    dataset.CreateTime = LinqToXmlHelper.GetCurrentTime();
                                }

                                if (item.Attribute("modify-time") != null)
                                {
                                    dataset.ModifyTime = item.Attribute("modify-time").Value;
                                }
                                else
                                {
                                    dataset.ModifyTime = LinqToXmlHelper.GetCurrentTime();
                                }
                                data.Child.Add(dataset);
                            }

                            // External data set(s)
                            if (item.Name.ToString().Equals("ext-data"))
                            {
                                ExtDataPojo extData = new ExtDataPojo();
                                // An ext-data entry must carry name, type, abs-path and rel-path.
                                // The absence of any one throws and aborts the whole tree build.
                                extData.Name = item.Attribute("name").Value;

                                extData.Type = item.Attribute("type").Value;
                                extData.AbsPath = item.Attribute("abs-path").Value;
                                extData.RelPath = item.Attribute("rel-path").Value;

                                if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
                                {
                                    // Construct the absolute path of a file based on absolute path and relative path
                                    var fileFullPath = LinqToXmlHelper.GetFileFullPath(extData.AbsPath, extData.RelPath);
                                    // Construct key attribute
                                    var keyAttr = $@"{Path.GetFileNameWithoutExtension(EnvironmentManager.ZipFilePath)}-{Path.GetFileName(fileFullPath)}";
                                    // GetAssetPlotList matches only attach type and key, not the
                                    // attribute, so any plot attached as "ext-data" with this key
                                    // is returned.
                                    var assetVersions = GetAssetPlotList(assets, "ext-data", keyAttr);
                                    foreach (var asset in assetVersions)
                                    {
                                        // Only nodes of the Asset type become children of the
                                        // external dataset.
                                        if (asset.NodeType == ProjectPojo.ProjectNodeType.Asset)
                                        {
                                            extData.Child.Add(asset);
                                        }
                                    }
                                }
                                data.Child.Add(extData);
                            }
                        }
                    }
                    rootProject.Child.Add(data);
                }

                // Workflows node search (project or global)
                WorkflowsPojo workflows = new WorkflowsPojo();
                workflows.Name = _("分析轨迹");

                // project/workflows must exist in both modes. It is read with no null check.
                XElement workflowsElement = manifestDoc.Root.Element("project").Element("workflows");
                if (workflowsElement.HasElements)
                {
                    foreach (XElement item in workflowsElement.Elements())
                    {
                        // Analytical workflows sets search
                        if (item.Name.ToString().Equals("workflow"))
                        {
                            WorkflowPojo workflow = new WorkflowPojo();
                            workflow.ID = item.Attribute("id").Value;
                            workflow.Name = item.Attribute("name").Value;
                            workflow.Algorithm = item.Attribute("algorithm").Value;
                            if (item.Attribute("verification") != null)
                            {
                                workflow.Verification = item.Attribute("verification").Value;
                            }
                            else
                            {
                                workflow.Verification = "";
                            }

                            if (item.Attribute("create-time") != null)
                            {
                                workflow.CreateTime = item.Attribute("create-time").Value;
                            }
                            else
                            {
                                workflow.CreateTime = LinqToXmlHelper.GetCurrentTime();
                            }

                            if (item.Attribute("modify-time") != null)
                            {
                                workflow.ModifyTime = item.Attribute("modify-time").Value;
                            }
                            else
                            {
                                workflow.ModifyTime = LinqToXmlHelper.GetCurrentTime();
                            }

                            // Resources
                            if (item.Element("resources").HasElements)
                            {
                                foreach (var dataset in item.Element("resources").Elements("dataset"))
                                {
                                    var id = dataset.Attribute("id").Value;
                                    var name = dataset.Attribute("name").Value;
                                    workflow.ResourcesDic.Add(name, id);
                                }
                            }

                            // Results
                            workflow.Results.ID = item.Element("results").Attribute("id").Value;
                            workflow.Results.CreateTime = item.Element("results").Attribute("create-time").Value;
                            workflow.Results.ModifyTime = item.Element("results").Attribute("modify-time").Value;
                            if (item.Element("results").Attribute("verification") != null)
                            {
                                workflow.Results.Verification = item.Element("results").Attribute("verification").Value;
                            }
                            else
                            {
                                workflow.Results.Verification = "";
                            }

                            if (item.Element("results").HasElements)
                            {
                                ResultPojo result = null;
                                // Result ids are not stored in the manifest. They are made from
                                // the results id and the position in document order: results id
                                // "r1" with three results gives "r1@0", "r1@1" and "r1@2".
                                // Reordering the results therefore changes their ids.
                                var rIndex = 0;
                                foreach (var item2 in item.Element("results").Elements("result"))
                                {
                                    result = new ResultPojo();
                                    result.Name = item2.Attribute("name").Value;
                                    result.ID = $"{ workflow.Results.ID}@{rIndex}";
                                    // The same ResultPojo object is added to both the workflow's
                                    // children and Results.Child. UpdateTreeView writes results
                                    // only from Results.Child.
                                    workflow.Child.Add(result);
                                    workflow.Results.Child.Add(result);
                                    rIndex++;
                                }
                            }

                            // Plots
                            var pltList = GetAssetPlotList(assets, "workflow", workflow.ID);
                            foreach (var item2 in pltList)
                            {
                                workflow.Child.Add(item2);
                            }

                            workflows.Child.Add(workflow);
                        }

                        // External model graph version search
                        if (item.Name.ToString().Equals("ext-workflow"))
                        {
                            ExtWorkflowPojo extWorkflow = new ExtWorkflowPojo();
                            // An ext-workflow needs id, name, abs-path and rel-path. Missing times
                            // fall back to the current time, as for datasets.
                            extWorkflow.ID = item.Attribute("id").Value;
                            extWorkflow.Name = item.Attribute("name").Value;
                            extWorkflow.AbsPath = item.Attribute("abs-path").Value;
                            extWorkflow.RelPath = item.Attribute("rel-path").Value;

                            if (item.Attribute("create-time") != null)
                            {
                                extWorkflow.CreateTime = item.Attribute("create-time").Value;
                            }
                            else
                            {
                                extWorkflow.CreateTime = LinqToXmlHelper.GetCurrentTime();
                            }
                            if (item.Attribute("modify-time") != null)
                            {
                                extWorkflow.ModifyTime = item.Attribute("modify-time").Value;
                            }
                            else
                            {
                                extWorkflow.ModifyTime = LinqToXmlHelper.GetCurrentTime();
                            }

                            // The menu item is found by comparing its header with the translated
                            // text, so the header must come from the same msgid under the same
                            // language. The item is enabled only when the environment reports
                            // PsnEnabled.
                            foreach (RadMenuItem item2 in extWorkflow.ContextMenu.Items)
                            {
                                if (item2.Header.Equals(_("复制模型")))
                                {
                                    item2.IsEnabled = EnvironmentManager.DravolioEnvironment.PsnEnabled;
                                }
                            }

                            // Construct the absolute path of a file based on absolute path and relative path
                            var fileFullPath = LinqToXmlHelper.GetFileFullPath(extWorkflow.AbsPath, extWorkflow.RelPath);

                            // Project mode keys assets by "<archive name>-<model file name>" with
                            // attribute "rel-dir", so "study1" and "...\run1.mod" give
                            // "study1-run1.mod". Global mode instead uses the full model path with
                            // attribute "abs-dir". UpdateTreeView writes attaches the same way for
                            // each mode.
                            if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
                            {
                                var keyAttr = $@"{Path.GetFileNameWithoutExtension(EnvironmentManager.ZipFilePath)}-{Path.GetFileName(fileFullPath)}";

                                // Table
                                extWorkflow.TblList = GetAssetTableList(assets, "nonmem-model", "rel-dir", keyAttr);
                                if (extWorkflow.TblList.Count > 0)
                                {
                                    // The plotting menu item is enabled, and HasTabel set, only
                                    // when at least one table matched. Otherwise the item keeps
                                    // whatever state the menu was built with.
                                    extWorkflow.HasTabel = true;
                                    foreach (RadMenuItem item2 in extWorkflow.ContextMenu.Items)
                                    {
                                        if (item2.Header.Equals(_("作图")))
                                        {
                                            item2.IsEnabled = true;
                                        }
                                    }

                                    // Observation or vpc-table infrastructure
                                    var tbls4Workflow = GetAssetTablesByKey(assets, "nonmem-model", "rel-dir", keyAttr);
                                    foreach (TablePojo tbl in tbls4Workflow)
                                    {
                                        RadGlyph glyph = new RadGlyph();
                                        glyph.Glyph = GetGlyph("&#xe10c;");
                                        glyph.Font = "TelerikWebUI";

                                        // Each shown table gets its own one-item context menu.
                                        // CommandParameter is the copy, so the delete command
                                        // receives the tree node itself.
                                        RadMenuItem mnuItem = new RadMenuItem();
                                        mnuItem.Header = _("删除记录");
                                        mnuItem.Command = ProjectExplorerViewModel.DeleteCommand;
                                        mnuItem.CommandParameter = tbl;
                                        mnuItem.Icon = glyph;
                                        tbl.ContextMenu = new RadContextMenu();
                                        tbl.ContextMenu.Items.Add(mnuItem);

                                        extWorkflow.Child.Add(tbl);
                                    }
                                }

                                // Plots
                                var extWorkflows = GetAssetPlotListInProjectMode(assets, "nonmem-model", "rel-dir", keyAttr);
                                foreach (var item2 in extWorkflows)
                                {
                                    extWorkflow.Child.Add(item2);
                                }

                                // Webpage
                                var webpage = GetAssetWebpage(assets, "nonmem-model", "rel-dir", keyAttr);
                                if (webpage != null)
                                {
                                    extWorkflow.Child.Add(webpage);
                                }
                            }
                            else
                            {
                                // Table
                                extWorkflow.TblList = GetAssetTableList(assets, "nonmem-model", "abs-dir", fileFullPath);
                                if (extWorkflow.TblList.Count > 0)
                                {
                                    extWorkflow.HasTabel = true;
                                    foreach (RadMenuItem item2 in extWorkflow.ContextMenu.Items)
                                    {
                                        if (item2.Header.Equals(_("作图")))
                                        {
                                            item2.IsEnabled = true;
                                        }
                                    }

                                    // Observation or vpc-table infrastructure
                                    var tbls4Workflow = GetAssetTablesByKey(assets, "nonmem-model", "abs-dir", fileFullPath);
                                    foreach (TablePojo tbl in tbls4Workflow)
                                    {
                                        RadGlyph glyph = new RadGlyph();
                                        glyph.Glyph = GetGlyph("&#xe10c;");
                                        glyph.Font = "TelerikWebUI";

                                        RadMenuItem mnuItem = new RadMenuItem();
                                        mnuItem.Header = _("删除记录");
                                        mnuItem.Command = ProjectExplorerViewModel.DeleteCommand;
                                        mnuItem.CommandParameter = tbl;
                                        mnuItem.Icon = glyph;
                                        tbl.ContextMenu = new RadContextMenu();
                                        tbl.ContextMenu.Items.Add(mnuItem);

                                        extWorkflow.Child.Add(tbl);
                                    }
                                }

                                // Plots
                                var extWorkflows = GetAssetPlotList(assets, "nonmem-model", fileFullPath);
                                foreach (var item2 in extWorkflows)
                                {
                                    extWorkflow.Child.Add(item2);
                                }

                                // Webpage
                                var webpage = GetAssetWebpage(assets, "nonmem-model", "abs-dir", fileFullPath);
                                if (webpage != null)
                                {
                                    extWorkflow.Child.Add(webpage);
                                }
                            }
                            // Lst Info
                            extWorkflow.Lst = GetAssetLst(assets, fileFullPath);
                            LinqToXmlHelper.GetRealPathWithElementAttrs(item);

                            if (extWorkflow.Lst != null)
                            {
                                // The summary has one line per non-empty statistic, each under a
                                // short label. For example, NoId "40" with an empty NoObs still
                                // prints "#ID / #Obs：40 / " because either value alone is enough
                                // for that line.
                                var modelResultText = new System.Text.StringBuilder();

                                if (!string.IsNullOrEmpty(extWorkflow.Lst.NoId) || !string.IsNullOrEmpty(extWorkflow.Lst.NoObs))
                                {
                                    modelResultText.AppendLine($"#ID / #Obs：" + extWorkflow.Lst.NoId + " / " + extWorkflow.Lst.NoObs);
                                }
                                if (!string.IsNullOrEmpty(extWorkflow.Lst.Method))
                                {
                                    modelResultText.AppendLine($"Method：" + extWorkflow.Lst.Method);
                                }
                                if (!string.IsNullOrEmpty(extWorkflow.Lst.Ofv))
                                {
                                    modelResultText.AppendLine($"OFV：" + extWorkflow.Lst.Ofv);
                                }
                                if (!string.IsNullOrEmpty(extWorkflow.Lst.Dofv))
                                {
                                    modelResultText.AppendLine($"dOFV：" + extWorkflow.Lst.Dofv);
                                }
                                if (!string.IsNullOrEmpty(extWorkflow.Lst.Aic))
                                {
                                    modelResultText.AppendLine($"Aic：" + extWorkflow.Lst.Aic);
                                }
                                if (!string.IsNullOrEmpty(extWorkflow.Lst.Bic))
                                {
                                    modelResultText.AppendLine($"Bic：" + extWorkflow.Lst.Bic);
                                }
                                if (!string.IsNullOrEmpty(extWorkflow.Lst.Success))
                                {
                                    modelResultText.AppendLine($"S：" + extWorkflow.Lst.Success);
                                }
                                if (!string.IsNullOrEmpty(extWorkflow.Lst.Boundry))
                                {
                                    modelResultText.AppendLine($"B：" + extWorkflow.Lst.Boundry);
                                }
                                if (!string.IsNullOrEmpty(extWorkflow.Lst.CovarianceStep))
                                {
                                    modelResultText.AppendLine($"C：" + extWorkflow.Lst.CovarianceStep);
                                }
                                if (!string.IsNullOrEmpty(extWorkflow.Lst.SignificantDigits))
                                {
                                    modelResultText.AppendLine($"Sig：" + extWorkflow.Lst.SignificantDigits);
                                }

                                // ModelResult is assigned only when at least one line was added.
                                // An lst whose statistics are all empty leaves the property at its
                                // prior value.
                                if (!string.IsNullOrEmpty(modelResultText.ToString()))
                                {
                                    extWorkflow.ModelResult = modelResultText.ToString();
                                }
                            }

                            // Every ext-workflow is added after its tables, plots, webpage and
                            // summary are attached, so the node reaches the tree complete.
                            workflows.Child.Add(extWorkflow);
                        }
                    }
                }

                rootProject.Child.Add(workflows);
            }
            catch (Exception ex)
            {
                // The error is logged and rethrown, and nothing is returned, so the caller never
                // gets a half-built tree.
                _logger.Error(ex.StackTrace);
                throw ex;
            }
            return rootProject;
        }

        #endregion Init TreeView

        #region Update TreeView

        /// <summary>
        /// Synchronize TreeView node data
        /// </summary>
        /// <param name="project">project object</param>
        /// <returns>synchronized result. false - failed, true - successful</returns>
        public bool UpdateTreeView(ProjectPojo project)
        {
            // determine the project treenode was changed and backup the masproj
            if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
            {
                // In Project mode the tree is first checked against the archive and the archive is
                // backed up before anything is written. A failed check returns false with no file
                // touched. Global mode skips both the check and the backup.
                if (ProjectFileRecoveryHelper.ValidateMasproj(EnvironmentManager.ZipFilePath, project, EnvironmentManager.CurrentEnvironmentMode, false))
                {
                    ProjectFileRecoveryHelper.BackUpMasproj(EnvironmentManager.ZipFilePath);
                }
                else
                {
                    return false;
                }
            }

            // Both documents are loaded from working copies in the project temp directory that the
            // Create helpers prepare. The code below only appends elements made from the tree
            // passed in; it removes nothing.
            XDocument manifestDoc = null, assetsDoc = null;
            try
            {
                // Read project manifest xml file
                var manifestFilePath = $"{Common.ProjectTempDirectory}\\manifest.xml";
                LinqToXmlHelper.CreateManifestXmlFile(manifestFilePath);
                manifestDoc = LinqToXmlHelper.Load(manifestFilePath);
                var assetsFilePath = $"{Common.ProjectTempDirectory}\\assets.xml";
                LinqToXmlHelper.CreateAssetXmlFile(assetsFilePath);
                assetsDoc = LinqToXmlHelper.Load(assetsFilePath);

                // Data node writing (projects only)
                foreach (var projectItem in project.Child)
                {
                    if (projectItem.NodeType == ProjectPojo.ProjectNodeType.Datas)
                    {
                        var dataPojo = projectItem as DataPojo;

                        // Data node in the project manifest xml file
                        XElement dataElement = manifestDoc.Root.Element("project").Element("data");

                        foreach (var dataItem in dataPojo.Child)
                        {
                            // Original dataset(s)
                            if (dataItem.NodeType == ProjectPojo.ProjectNodeType.Dataset)
                            {
                                // Dataset times are written without GetDefaultEmptyDatetime.
                                // InitTreeView always fills them, but a null time would make the
                                // XAttribute constructor throw ArgumentNullException.
                                var datasetPojo = dataItem as DatasetPojo;

                                // Write element to manifest xml
                                XElement datasetElement = new XElement("dataset",
                                       new XAttribute("id", datasetPojo.ID),
                                       new XAttribute("name", datasetPojo.Name),
                                       new XAttribute("create-time", datasetPojo.CreateTime),
                                       new XAttribute("modify-time", datasetPojo.ModifyTime));

                                // Add element the data node in the project manifest file
                                dataElement.Add(datasetElement);
                            }

                            // External data set(s)
                            if (dataItem.NodeType == ProjectPojo.ProjectNodeType.Extdata)
                            {
                                // ext-data is written with only type, name and the two paths,
                                // which are exactly the attributes InitTreeView reads back.
                                var extdataPojo = dataItem as ExtDataPojo;

                                // Write element to manifest xml
                                XElement extDataElement = new XElement("ext-data",
                                       new XAttribute("type", extdataPojo.Type),
                                       new XAttribute("name", extdataPojo.Name),
                                       new XAttribute("abs-path", extdataPojo.AbsPath),
                                       new XAttribute("rel-path", extdataPojo.RelPath));

                                // Add element the data node in the project manifest file
                                dataElement.Add(extDataElement);

                                if (extdataPojo.Child.Count > 0)
                                {
                                    foreach (var ExtDataItem in extdataPojo.Child)
                                    {
                                        // Each Asset child of an external dataset becomes a plot
                                        // in assets.xml. A missing time is replaced by the current
                                        // time.
                                        if (ExtDataItem.NodeType == ProjectPojo.ProjectNodeType.Asset)
                                        {
                                            var plotsElement = assetsDoc.Root.Element("plots");
                                            var plotElement = new XElement("plot",
                                                new XAttribute("id", ExtDataItem.ID),
                                                new XAttribute("name", ExtDataItem.Name),
                                                new XAttribute("create-time", GetDefaultEmptyDatetime(ExtDataItem.CreateTime)),
                                                new XAttribute("modify-time", GetDefaultEmptyDatetime(ExtDataItem.ModifyTime)));

                                            // Exist ext-data,add new plot node
                                            if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
                                            {
                                                // Construct the absolute path of a file based on absolute path and relative path
                                                var fileFullPath = LinqToXmlHelper.GetFileFullPath(extdataPojo.AbsPath, extdataPojo.RelPath);
                                                // Construct key attribute
                                                var keyAttr = $@"{Path.GetFileNameWithoutExtension(EnvironmentManager.ZipFilePath)}-{Path.GetFileName(fileFullPath)}";
                                                // "rel-dir" is written as the attribute, although
                                                // InitTreeView's ext-data lookup compares only type
                                                // and key.
                                                var attachElement = new XElement("attach",
                                                new XAttribute("type", "ext-data"),
                                                new XAttribute("attribute", "rel-dir"),
                                                new XAttribute("key", keyAttr));
                                                plotElement.Add(attachElement);
                                            }
                                            
                                            plotsElement.Add(plotElement);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Analysis trajectory node writing
                    if (projectItem.NodeType == ProjectPojo.ProjectNodeType.Workflows)
                    {
                        // Workflow and ext-workflow plots both go into the shared plots element of
                        // assets.xml, while the workflow elements themselves go into the manifest.
                        var workflows = projectItem as WorkflowsPojo;

                        // Node in the manifest xml file for the analyzed output file
                        XElement workflowsElement = manifestDoc.Root.Element("project").Element("workflows");
                        // Analytical node element in the plots xml file
                        XElement plotsElement = assetsDoc.Root.Element("plots");

                        foreach (var workflowItem in workflows.Child)
                        {
                            // Analytical trajectory node
                            if (workflowItem.NodeType == ProjectPojo.ProjectNodeType.Workflow)
                            {
                                // Each save stamps the leading numeric part of the application
                                // version. For example, "2.3.1-beta" becomes "2.3.1". InitTreeView
                                // does not read this value back.
                                var workflowVersionNum = GetVersionNumber();

                                var workflowPojo = workflowItem as WorkflowPojo;
                                // Write element to manifest xml
                                XElement workflowElement = new XElement("workflow",
                                    new XAttribute("id", workflowPojo.ID),
                                    new XAttribute("name", workflowPojo.Name),
                                    new XAttribute("version", workflowVersionNum),
                                    new XAttribute("algorithm", workflowPojo.Algorithm),
                                    new XAttribute("verification", workflowPojo.Verification),
                                    new XAttribute("create-time", workflowPojo.CreateTime),
                                    new XAttribute("modify-time", workflowPojo.ModifyTime));

                                // Write resources to manifest xml
                                XElement resourcesElement = new XElement("resources");
                                // Each resource pair is written as id = value and name = key,
                                // which is the reverse of how InitTreeView fills ResourcesDic.
                                if (workflowPojo.ResourcesDic != null)
                                {
                                    foreach (var resource in workflowPojo.ResourcesDic)
                                    {
                                        XElement datasetElement = new XElement("dataset",
                                        new XAttribute("id", resource.Value),
                                        new XAttribute("name", resource.Key));
                                        resourcesElement.Add(datasetElement);
                                    }
                                }
                                //Write results to manifest xml
                                XElement resultsElement = new XElement("results");
                                // SetAttributeValue with a null value leaves the attribute out. A
                                // null Verification is therefore omitted, and InitTreeView reads
                                // an omitted one as "".
                                if (workflowPojo.Results != null)
                                {
                                    resultsElement.SetAttributeValue("id", workflowPojo.Results.ID);
                                    resultsElement.SetAttributeValue("verification", workflowPojo.Results.Verification);
                                    resultsElement.SetAttributeValue("create-time", workflowPojo.Results.CreateTime);
                                    resultsElement.SetAttributeValue("modify-time", workflowPojo.Results.ModifyTime);
                                    // Only Result nodes are written, and only by name. Their
                                    // synthetic "id@index" ids are rebuilt from document order on
                                    // the next load.
                                    foreach (var resultItem in workflowPojo.Results.Child)
                                    {
                                        if (resultItem.NodeType == ProjectPojo.ProjectNodeType.Result)
                                        {
                                            XElement rltElement = new XElement("result", new XAttribute("name", resultItem.Name));
                                            resultsElement.Add(rltElement);
                                        }
                                    }
                                }

                                if (workflowPojo.Child != null)
                                {
                                    foreach (var item in workflowPojo.Child)
                                    {
                                        // Analyze the CNFIG node config asset
                                        if (item.NodeType == ProjectPojo.ProjectNodeType.Asset)
                                        {
                                            var plotElement = new XElement("plot",
                                                new XAttribute("id", item.ID),
                                                new XAttribute("name", item.Name),
                                                new XAttribute("create-time", GetDefaultEmptyDatetime(item.CreateTime)),
                                                new XAttribute("modify-time", GetDefaultEmptyDatetime(item.ModifyTime)));

                                            var attachElement = new XElement("attach",
                                                new XAttribute("type", "workflow"),
                                                new XAttribute("attribute", "id"),
                                                new XAttribute("key", workflowPojo.ID));

                                            plotElement.Add(attachElement);
                                            plotsElement.Add(plotElement);
                                        }
                                    }
                                }

                                // End content construction
                                workflowElement.Add(resourcesElement);
                                workflowElement.Add(resultsElement);
                                workflowsElement.Add(workflowElement);
                            }

                            // External Model Version Node
                            if (workflowItem.NodeType == ProjectPojo.ProjectNodeType.ExtWorkflow)
                            {
                                // Ext-workflows get the same version stamp as workflows. Their
                                // times are defaulted, since ext-workflow nodes may lack them.
                                var workflowVersionNum = GetVersionNumber();

                                var workflowPojo = workflowItem as ExtWorkflowPojo;

                                // Write element to manifest xml
                                XElement extWorkflowElement = new XElement("ext-workflow",
                                    new XAttribute("id", workflowPojo.ID),
                                    new XAttribute("name", workflowPojo.Name),
                                    new XAttribute("version", workflowVersionNum),
                                    new XAttribute("abs-path", workflowPojo.AbsPath),
                                    new XAttribute("rel-path", workflowPojo.RelPath),
                                    new XAttribute("create-time", GetDefaultEmptyDatetime(workflowPojo.CreateTime)),
                                    new XAttribute("modify-time", GetDefaultEmptyDatetime(workflowPojo.ModifyTime)));

                                // Node in the tables xml file for external model webpage configuration
                                var webpagesElement = assetsDoc.Root.Element("external").Element("nonmem").Element("webpages");
                                if (webpagesElement == null)
                                {
                                    assetsDoc.Root.Element("external").Element("nonmem").Add(new XElement("webpages"));
                                    webpagesElement = assetsDoc.Root.Element("external").Element("nonmem").Element("webpages");
                                }

                                foreach (var extWorkflowItem in workflowPojo.Child)
                                {
                                    // Plot
                                    if (extWorkflowItem.NodeType == ProjectPojo.ProjectNodeType.Asset)
                                    {
                                        var plotElement = new XElement("plot", new XAttribute("id", extWorkflowItem.ID),
                                            new XAttribute("name", extWorkflowItem.Name),
                                            new XAttribute("create-time", GetDefaultEmptyDatetime(extWorkflowItem.CreateTime)),
                                            new XAttribute("modify-time", GetDefaultEmptyDatetime(extWorkflowItem.ModifyTime)));

                                        // The attach mirrors the InitTreeView lookup. Project mode
                                        // uses "rel-dir" with the "<archive>-<model file>" key;
                                        // other modes use "abs-dir" with the full model path.
                                        if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
                                        {
                                            // Construct the absolute path of a file based on absolute path and relative path
                                            var fileFullPath = LinqToXmlHelper.GetFileFullPath(workflowPojo.AbsPath, workflowPojo.RelPath);
                                            // Construct key attribute
                                            var keyAttr = $@"{Path.GetFileNameWithoutExtension(EnvironmentManager.ZipFilePath)}-{Path.GetFileName(fileFullPath)}";
                                            var attachElement = new XElement("attach",
                               new XAttribute("type", "nonmem-model"),
                               new XAttribute("attribute", "rel-dir"),
                               new XAttribute("key", keyAttr));

                                            plotElement.Add(attachElement);
                                        }
                                        else
                                        {
                                            var attachElement = new XElement("attach",
                               new XAttribute("type", "nonmem-model"),
                               new XAttribute("attribute", "abs-dir"),
                               new XAttribute("key", LinqToXmlHelper.GetFileFullPath(workflowPojo.AbsPath, workflowPojo.RelPath)));

                                            plotElement.Add(attachElement);
                                        }
                                        plotsElement.Add(plotElement);
                                    }

                                    // Webpage
                                    if (extWorkflowItem.NodeType == ProjectPojo.ProjectNodeType.Webpage)
                                    {
                                        // A webpage is written into the nonmem webpages element of
                                        // assets.xml, not into plots, along with its paths, type
                                        // and defaulted times.
                                        var webpagePojo = extWorkflowItem as WebpagePojo;

                                        // Correspondence Model rendering configuration xml
                                        var webpageElement = new XElement("webpage", new XAttribute("id", webpagePojo.ID),
                                            new XAttribute("name", webpagePojo.Name),
                                            new XAttribute("type", webpagePojo.Type),
                                            new XAttribute("abs-path", webpagePojo.AbsPath),
                                            new XAttribute("rel-path", webpagePojo.RelPath),
                                            new XAttribute("create-time", GetDefaultEmptyDatetime(webpagePojo.CreateTime)),
                                            new XAttribute("modify-time", GetDefaultEmptyDatetime(webpagePojo.ModifyTime)));

                                        if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
                                        {
                                            // Construct the absolute path of a file based on absolute path and relative path
                                            var fileFullPath = LinqToXmlHelper.GetFileFullPath(workflowPojo.AbsPath, workflowPojo.RelPath);
                                            // Construct key attribute
                                            var keyAttr = $@"{Path.GetFileNameWithoutExtension(EnvironmentManager.ZipFilePath)}-{Path.GetFileName(fileFullPath)}";
                                            var attachElement = new XElement("attach",
                               new XAttribute("type", "nonmem-model"),
                               new XAttribute("attribute", "rel-dir"),
                               new XAttribute("key", keyAttr));

                                            webpageElement.Add(attachElement);
                                        }
                                        else
                                        {
                                            var attachElement = new XElement("attach",
                               new XAttribute("type", "nonmem-model"),
                               new XAttribute("attribute", "abs-dir"),
                               new XAttribute("key", LinqToXmlHelper.GetFileFullPath(workflowPojo.AbsPath, workflowPojo.RelPath)));
                                            webpageElement.Add(attachElement);
                                        }
                                        webpagesElement.Add(webpageElement);
                                    }
                                }

                                // Node in the tables xml file for external model result data configuration
                                var resultsElement = assetsDoc.Root.Element("external").Element("nonmem").Element("results");
                                // Every optional statistic is written, with "" in place of null,
                                // because GetAssets reads all of these attributes without a null
                                // check. Id, from, model_abs_path and the two paths are written
                                // as-is.
                                if (workflowPojo.Lst != null)
                                {
                                    //write lst to assets xml
                                    XElement lstElement = new XElement("lst",
                                    new XAttribute("id", workflowPojo.Lst.ID),
                                    new XAttribute("from", workflowPojo.Lst.From),
                                    new XAttribute("model_abs_path", workflowPojo.Lst.ModelAbsPath),
                                    new XAttribute("abs-path", workflowPojo.Lst.AbsPath),
                                    new XAttribute("rel-path", workflowPojo.Lst.RelPath),
                                    new XAttribute("no-id", GetDefaultEmptyStr(workflowPojo.Lst.NoId)),
                                    new XAttribute("no-obs", GetDefaultEmptyStr(workflowPojo.Lst.NoObs)),
                                    new XAttribute("method", GetDefaultEmptyStr(workflowPojo.Lst.Method)),
                                    new XAttribute("ofv", GetDefaultEmptyStr(workflowPojo.Lst.Ofv)),
                                    new XAttribute("dofv", GetDefaultEmptyStr(workflowPojo.Lst.Dofv)),
                                    new XAttribute("aic", GetDefaultEmptyStr(workflowPojo.Lst.Aic)),
                                    new XAttribute("bic", GetDefaultEmptyStr(workflowPojo.Lst.Bic)),
                                    new XAttribute("success", GetDefaultEmptyStr(workflowPojo.Lst.Success)),
                                    new XAttribute("boundry", GetDefaultEmptyStr(workflowPojo.Lst.Boundry)),
                                    new XAttribute("covariance-step", GetDefaultEmptyStr(workflowPojo.Lst.CovarianceStep)),
                                    new XAttribute("significant-digits", GetDefaultEmptyStr(workflowPojo.Lst.SignificantDigits)),
                                    new XAttribute("notes", GetDefaultEmptyStr(workflowPojo.Lst.Notes)),
                                    new XAttribute("create-time", GetDefaultEmptyDatetime(workflowPojo.Lst.CreateTime)),
                                    new XAttribute("modify-time", GetDefaultEmptyDatetime(workflowPojo.Lst.ModifyTime)));

                                    resultsElement.Add(lstElement);
                                }

                                // Node in the tables xml file for external model table data configuration
                                var tablesElement = assetsDoc.Root.Element("external").Element("nonmem").Element("tables");
                                // TblList must not be null. A table is saved only if its resolved
                                // file exists on disk, so a table whose file was removed
                                // disappears from assets.xml on this save.
                                if (workflowPojo.TblList.Count > 0)
                                {
                                    foreach (var tbl in workflowPojo.TblList)
                                    {
                                        if (FileHelper.FileExists(LinqToXmlHelper.GetFileFullPath(tbl.AbsPath, tbl.RelPath)))
                                        {
                                            //write tbl to assets xml
                                            XElement tblElement = new XElement("table",
                                        new XAttribute("id", tbl.ID),
                                        new XAttribute("type", tbl.Type),
                                        new XAttribute("abs-path", tbl.AbsPath),
                                        new XAttribute("rel-path", tbl.RelPath),
                                        new XAttribute("create-time", GetDefaultEmptyDatetime(tbl.CreateTime)),
                                        new XAttribute("modify-time", GetDefaultEmptyDatetime(tbl.ModifyTime)));

                                            // A parameter map is written as maps/variable
                                            // name–value pairs. GetAssets reads them back into a
                                            // dictionary, where a repeated name throws.
                                            if (tbl.ParamMap != null)
                                            {
                                                var paramsElement = new XElement("maps");
                                                foreach (var mapItem in tbl.ParamMap)
                                                {
                                                    paramsElement.Add(new XElement("variable", new XAttribute("name", mapItem.Key), new XAttribute("value", mapItem.Value)));
                                                }
                                                tblElement.Add(paramsElement);
                                            }

                                            if (tbl.Child.Count > 0)
                                            {
                                                // The cast requires each table's children to be
                                                // attaches. Every attach is written, but GetAssets
                                                // reads back only the first one.
                                                foreach (AttachPojo attach in tbl.Child)
                                                {
                                                    var attachElement = new XElement("attach",
                                                new XAttribute("type", attach.Type),
                                                new XAttribute("attribute", attach.Attribute),
                                                new XAttribute("key", attach.Key));

                                                    tblElement.Add(attachElement);
                                                }
                                            }

                                            // add table element
                                            tablesElement.Add(tblElement);
                                        }
                                    }
                                }

                                // add workflow element
                                workflowsElement.Add(extWorkflowElement);
                            }
                        }
                    }
                }

                // Saves the content to XML and saves it to ProjectTempDirectory
                LinqToXmlHelper.Save(manifestDoc, manifestFilePath);
                LinqToXmlHelper.Save(assetsDoc, assetsFilePath);

                // Save updated files to project folder
                ProjectHelper.GetInstance().SaveFile(EnvironmentManager.ZipFilePath, manifestFilePath, "manifest.xml");
                ProjectHelper.GetInstance().SaveFile(EnvironmentManager.ZipFilePath, assetsFilePath, "assets.xml");
            }
            catch (Exception ex)
            {
                // Failures reach the caller as exceptions. Only a failed Project-mode check
                // returns false, and true means every step completed.
                _logger.Error(ex.StackTrace);
                throw ex;
            }

            return true;
        }

        /// <summary>
        /// Turns null into "" because XAttribute rejects a null value. For example, null gives ""
        /// and "12" gives "12".
        /// </summary>
        private string GetDefaultEmptyStr(string str)
        {
            if (!string.IsNullOrEmpty(str))
            {
                return str;
            }
            return "";
        }

        /// <summary>
        /// Null or "" becomes the current time, so every time attribute written through it carries
        /// a value GetAssets can read.
        /// </summary>
        private string GetDefaultEmptyDatetime(string str)
        {
            if (!string.IsNullOrEmpty(str))
            {
                return str;
            }
            return LinqToXmlHelper.GetCurrentTime();
        }

        /// <summary>
        /// Query resource document (current project folder) assets.xml
        /// </summary>
        /// <returns></returns>
        private AssetsPojo GetAssets()
        {
            // Builds the in-memory asset index from assets.xml in four sections: plots, lsts,
            // tables and webpages. plots, results and tables must exist, while webpages is
            // optional. For each plot, table and webpage, only the first attach child is read, so
            // each item can be found under at most one key.
            AssetsPojo assets = null;

            try
            {
                // Read project assets xml file
                var assetsDoc = ProjectHelper.GetInstance().Open(EnvironmentManager.ZipFilePath, "assets.xml");
                assets = new AssetsPojo();

                // 1. Plots search
                XElement plotsElement = assetsDoc.Root.Element("plots");
                // Every plot needs id, name and both times. Unlike tables and webpages, a missing
                // time here throws.
                if (plotsElement.HasElements)
                {
                    PlotPojo plot = null;

                    foreach (var item in plotsElement.Elements("plot"))
                    {
                        plot = new PlotPojo();
                        plot.ID = item.Attribute("id").Value;
                        plot.Name = item.Attribute("name").Value;
                        plot.CreateTime = item.Attribute("create-time").Value;
                        plot.ModifyTime = item.Attribute("modify-time").Value;

                        // Only the first attach is kept. A plot without one is still indexed but
                        // is never matched by any lookup.
                        var attachElement = item.Element("attach");
                        if (attachElement != null)
                        {
                            AttachPojo attach = new AttachPojo();
                            attach.Type = attachElement.Attribute("type").Value;
                            attach.Attribute = attachElement.Attribute("attribute").Value;
                            attach.Key = attachElement.Attribute("key").Value;
                            plot.Child.Add(attach);
                        }

                        assets.Plots.Add(plot);
                    }
                }

                // 2. Lsts search
                XElement lstsElement = assetsDoc.Root.Element("external").Element("nonmem").Element("results");
                // Every lst must carry all nineteen attributes, because each is read without a
                // null check. UpdateTreeView writes "" for empty statistics, which keeps this read
                // from failing.
                if (lstsElement.HasElements)
                {
                    LstPojo lst = null;
                    foreach (var item in lstsElement.Elements("lst"))
                    {
                        lst = new LstPojo();
                        lst.ID = item.Attribute("id").Value;
                        lst.From = item.Attribute("from").Value;
                        lst.ModelAbsPath = item.Attribute("model_abs_path").Value;
                        lst.AbsPath = item.Attribute("abs-path").Value;
                        lst.RelPath = item.Attribute("rel-path").Value;
                        lst.NoId = item.Attribute("no-id").Value;
                        lst.NoObs = item.Attribute("no-obs").Value;
                        lst.Method = item.Attribute("method").Value;
                        lst.Ofv = item.Attribute("ofv").Value;
                        lst.Dofv = item.Attribute("dofv").Value;
                        lst.Aic = item.Attribute("aic").Value;
                        lst.Bic = item.Attribute("bic").Value;
                        lst.Success = item.Attribute("success").Value;
                        lst.Boundry = item.Attribute("boundry").Value;
                        lst.CovarianceStep = item.Attribute("covariance-step").Value;
                        lst.SignificantDigits = item.Attribute("significant-digits").Value;
                        lst.Notes = item.Attribute("notes").Value;
                        lst.CreateTime = item.Attribute("create-time").Value;
                        lst.ModifyTime = item.Attribute("modify-time").Value;
                        assets.Lsts.Add(lst);
                    }
                }

                // 3. Tables search
                XElement tables = assetsDoc.Root.Element("external").Element("nonmem").Element("tables");
                if (tables.HasElements)
                {
                    TablePojo tbl = null;

                    foreach (var item in tables.Elements("table"))
                    {
                        tbl = new TablePojo();
                        tbl.ID = item.Attribute("id").Value;
                        tbl.Type = item.Attribute("type").Value;
                        tbl.AbsPath = item.Attribute("abs-path").Value;
                        tbl.RelPath = item.Attribute("rel-path").Value;
                        // Table times are optional and stay null when absent. GetAssetTablesByKey
                        // and UpdateTreeView fill them with the current time later.
                        if (item.Attribute("create-time") != null)
                        {
                            tbl.CreateTime = item.Attribute("create-time").Value;
                        }
                        if (item.Attribute("modify-time") != null)
                        {
                            tbl.ModifyTime = item.Attribute("modify-time").Value;
                        }

                        XElement mapsElement = item.Element("maps");
                        if (mapsElement != null)
                        {
                            // A parameter name that appears twice in maps makes Add throw, and
                            // GetAssets rethrows the exception.
                            tbl.ParamMap = new Dictionary<string, string>();
                            foreach (var mapItem in mapsElement.Elements())
                            {
                                tbl.ParamMap.Add(mapItem.Attribute("name").Value, mapItem.Attribute("value").Value);
                            }
                        }

                        var attachElement = item.Element("attach");
                        if (attachElement != null)
                        {
                            AttachPojo attach = new AttachPojo();
                            attach.Type = attachElement.Attribute("type").Value;
                            attach.Attribute = attachElement.Attribute("attribute").Value;
                            attach.Key = attachElement.Attribute("key").Value;
                            tbl.Child.Add(attach);
                        }

                        assets.Tbls.Add(tbl);
                    }
                }

                // 4. Extwebpage search
                XElement webpages = assetsDoc.Root.Element("external").Element("nonmem").Element("webpages");
                // webpages may be missing entirely, because older asset files may not have it.
                // UpdateTreeView adds the element on save.
                if (webpages != null && webpages.HasElements)
                {
                    WebpagePojo webpage = null;

                    foreach (var item in webpages.Elements("webpage"))
                    {
                        webpage = new WebpagePojo();
                        webpage.ID = item.Attribute("id").Value;
                        webpage.Name = item.Attribute("name").Value;
                        webpage.Type = item.Attribute("type").Value;
                        webpage.AbsPath = item.Attribute("abs-path").Value;
                        webpage.RelPath = item.Attribute("rel-path").Value;
                        if (item.Attribute("create-time") != null)
                        {
                            webpage.CreateTime = item.Attribute("create-time").Value;
                        }
                        if (item.Attribute("modify-time") != null)
                        {
                            webpage.ModifyTime = item.Attribute("modify-time").Value;
                        }

                        var attachElement = item.Element("attach");
                        if (attachElement != null)
                        {
                            AttachPojo attach = new AttachPojo();
                            attach.Type = attachElement.Attribute("type").Value;
                            attach.Attribute = attachElement.Attribute("attribute").Value;
                            attach.Key = attachElement.Attribute("key").Value;
                            webpage.Child.Add(attach);
                        }

                        assets.Webpages.Add(webpage);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.StackTrace);
                throw ex;
            }

            return assets;
        }

        /// <summary>
        /// Query icon list based on key
        /// </summary>
        /// <param name="assets">AssetsPojo entity</param>
        /// <param name="type">type</param>
        /// <param name="key">key</param>
        /// <returns></returns>
        private List<AssetPojo> GetAssetPlotList(AssetsPojo assets, string type, string key)
        {
            // Makes one new AssetPojo per matching attach, checking type and key but not
            // attribute. Since GetAssets gives each plot at most one attach, a plot appears at
            // most once. No match returns an empty list, not null.
            AssetPojo asset = null;
            List<AssetPojo> assetVersions = new List<AssetPojo>();
            try
            {
                // Analysis trajectory diagram list

                foreach (var plot in assets.Plots)
                {
                    foreach (AttachPojo attach in plot.Child)
                    {
                        if (attach.Type == type && attach.Key == key)
                        {
                            asset = new AssetPojo();
                            asset.ID = plot.ID;
                            asset.Name = plot.Name;
                            asset.CreateTime = plot.CreateTime;
                            asset.ModifyTime = plot.ModifyTime;
                            assetVersions.Add(asset);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.StackTrace);
                throw ex;
            }
            return assetVersions;
        }

        /// <summary>
        /// Query lst list based on key
        /// </summary>
        /// <param name="assets">AssetsPojo entity</param>
        /// <param name="key">key</param>
        /// <returns></returns>
        private LstPojo GetAssetLst(AssetsPojo assets, string key)
        {
            // Returns the first lst whose model_abs_path exactly equals key, or null when none
            // matches.
            LstPojo lst = null;
            try
            {
                // Analysis trajectory lst

                foreach (var asset in assets.Lsts)
                {
                    // 比较modeljson文件的路径和从lst中读取出来的model的路径
                    // 有几个lst就有几个model的路径
                    if (asset.ModelAbsPath == key)
                    {
                        lst = asset;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.StackTrace);
                throw ex;
            }
            return lst;
        }

        /// <summary>
        /// Query icon list based on key
        /// </summary>
        /// <param name="assets">AssetsPojo entity</param>
        /// <param name="type">type</param>
        /// <param name="attribute">attribute</param>
        /// <param name="key">key</param>
        /// <returns></returns>
        private List<AssetPojo> GetAssetPlotListInProjectMode(AssetsPojo assets, string type, string attribute, string key)
        {
            // Works like GetAssetPlotList but also requires the attach attribute to match, so
            // "rel-dir" and "abs-dir" attaches with the same key stay apart.
            AssetPojo asset = null;
            List<AssetPojo> assetVersions = new List<AssetPojo>();
            try
            {
                // Analysis trajectory diagram list

                foreach (var plot in assets.Plots)
                {
                    foreach (AttachPojo attach in plot.Child)
                    {
                        if (attach.Type == type && attach.Attribute == attribute && attach.Key == key)
                        {
                            asset = new AssetPojo();
                            asset.ID = plot.ID;
                            asset.Name = plot.Name;
                            asset.CreateTime = plot.CreateTime;
                            asset.ModifyTime = plot.ModifyTime;
                            assetVersions.Add(asset);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.StackTrace);
                throw ex;
            }
            return assetVersions;
        }

        /// <summary>
        /// Inquire the diagram list corresponding to tbl
        /// </summary>
        /// <param name="assets"></param>
        /// <param name="type"></param>
        /// <param name="attribute"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private List<TablePojo> GetAssetTableList(AssetsPojo assets, string type, string attribute, string key)
        {
            // Returns the shared TablePojo objects from the index, not copies, and replaces each
            // one's context menu with a new delete menu. A table of any type that matches is
            // included.
            List<TablePojo> assetVersions = new List<TablePojo>();
            try
            {
                // Analysis trajectory chart list

                foreach (var tbl in assets.Tbls)
                {
                    foreach (AttachPojo attach in tbl.Child)
                    {
                        if (attach.Type == type && attach.Attribute == attribute && attach.Key == key)
                        {
                            RadGlyph glyph = new RadGlyph();
                            glyph.Glyph = GetGlyph("&#xe10c;");
                            glyph.Font = "TelerikWebUI";

                            RadMenuItem mnuItem = new RadMenuItem();
                            mnuItem.Header = _("删除记录");
                            mnuItem.Command = ProjectExplorerViewModel.DeleteCommand;
                            mnuItem.CommandParameter = tbl;
                            mnuItem.Icon = glyph;
                            tbl.ContextMenu = new RadContextMenu();
                            tbl.ContextMenu.Items.Add(mnuItem);

                            assetVersions.Add(tbl);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.StackTrace);
                throw ex;
            }
            return assetVersions;
        }

        /// <summary>
        /// Get the leading numeric version part of the application version
        /// </summary>
        /// <returns></returns>
        private string GetVersionNumber()
        {
            // Keeps only the leading run of digits and dots. "1.4.2 beta" gives "1.4.2", while a
            // version without a leading digit, such as "v1.4", is returned unchanged. Errors are
            // logged and the unmodified version is returned.
            string version = Common.DravolioVersion;
            try
            {
                var regex = @"^[0-9\.]+";
                if (RegexHelper.IsMatch(version, regex))
                {
                    version = RegexHelper.GetMatchValue(version, regex);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.StackTrace);
            }
            return version;
        }

        /// <summary>
        /// 查询observations/vpc-tables图标列表
        /// </summary>
        /// <param name="assets">AssetsPojo entity</param>
        /// <param name="type">type</param>
        /// <param name="key">key</param>
        /// <returns></returns>
        private List<TablePojo> GetAssetTablesByKey(AssetsPojo assets, string type, string attr, string key)
        {
            // Keeps only the four listed table types and returns new copies. Each copy's name
            // comes from RelPath, and missing times are defaulted to now.
            TablePojo asset = null;
            List<TablePojo> assetVersions = new List<TablePojo>();
            try
            {
                // infrastructure diagram list

                foreach (var tbl in assets.Tbls)
                {
                    if (tbl.Type == "sdtab" || tbl.Type == "patab" || tbl.Type == "catab" || tbl.Type == "cotab")
                    {
                        foreach (AttachPojo attach in tbl.Child)
                        {
                            if (attach.Type == type && attach.Attribute == attr && attach.Key == key)
                            {
                                asset = new TablePojo();
                                asset.ID = tbl.ID;
                                asset.AbsPath = tbl.AbsPath;
                                asset.RelPath = tbl.RelPath;

                                // The name is the text after the last backslash: "run1\sdtab1"
                                // gives "sdtab1". With no backslash, idx is -1 and the whole
                                // RelPath is used.
                                int idx = tbl.RelPath.LastIndexOf("\\");
                                asset.Name = tbl.RelPath.Substring(idx + 1);
                                asset.CreateTime = GetDefaultEmptyDatetime(tbl.CreateTime);
                                asset.ModifyTime = GetDefaultEmptyDatetime(tbl.ModifyTime);
                                assetVersions.Add(asset);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.StackTrace);
                throw ex;
            }
            return assetVersions;
        }

        private WebpagePojo GetAssetWebpage(AssetsPojo assets, string type, string attr, string key)
        {
            // break leaves only the inner attach loop, so scanning goes on through later webpages,
            // and a later match replaces an earlier one. Errors are logged by message and
            // swallowed, so the method then returns whatever webpage matched before the error, or
            // null.
            WebpagePojo webpage = null;
            try
            {
                // Infrastructure diagram list

                foreach (var item in assets.Webpages)
                {
                    foreach (AttachPojo attach in item.Child)
                    {
                        if (attach.Type == type && attach.Attribute == attr && attach.Key == key)
                        {
                            webpage = item;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }
            return webpage;
        }

        // Convert chart code to its hexadecimal code and display it to the tree
        private string GetGlyph(string hexCode)
        {
            // The code is expected to look like "&#x" plus exactly four hex digits, e.g.
            // "&#xe10c;". Substring(3, 4) takes "e10c", which parses to 0xE10C (57612) and becomes
            // one character in the TelerikWebUI glyph font. A shorter input throws, and a longer
            // code is cut to four digits.
            var char16 = hexCode.Substring(3, 4);
            // HexNumber parsing accepts the four digits without a "0x" prefix. Non-hex characters
            // make Parse throw a FormatException.
            var value = int.Parse(char16, NumberStyles.HexNumber);
            // Four hex digits are at most 0xFFFF, so the cast to char never overflows and always
            // yields a single UTF-16 code unit.
            return ((char)value).ToString();
        }

        #endregion Update TreeView

        #endregion Init&Update TreeView
    }
}
