/*
 * Builds the rows of a model run-record grid and keeps them stored in the project archive at
 * EnvironmentManager.ZipFilePath. GetModelList scans the .mod files in the folder holding the
 * archive and places each row in a tree by its "Based on:" number. It then fills result columns
 * from subfolders that hold version_and_option_info.txt, derives dOFV from the parent row, and
 * rewrites the models list in psn-runrecord.xml and the lst entries in assets.xml.
 * InitPsNRunrecord instead rebuilds rows from those stored files, AddNewModel and AddCopyModel
 * append one model node, and DeleteSelectedModel removes nodes. Every write goes first to a temp
 * file under Common.ProjectTempDirectory, which ProjectHelper then stores back into the archive.
 * Grid order comes from RowIndex values that are shifted as children are inserted below their
 * parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DravoLio.Views.Pojo;
using System.Xml.Linq;
using System.IO;
using NLog;
using DravoLio.Managers;
using DravoLio.Utilities.Helpers;
using DravoLio.Utilities.Commons;

namespace DravoLio.Services.Logics
{
    /// <summary>
    /// 用来管理主界面Grid数据
    /// </summary>
    public class PsNRunRecordsService : IPsNRunRecordsService
    {
        /// <summary>
        /// Shared by every instance. Several methods log a failure here and rethrow it, while
        /// AddCopyModel, AddNewModel, UpdateModelNode, SetCurrentPojoObject and UpdateCalcdOFV only
        /// log it and carry on.
        /// </summary>
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        public PsNRunRecordsService()
        {
        }

        /// <summary>
        /// Builds the grid from the stored psn-runrecord.xml and assets.xml rather than from the
        /// .mod files on disk; GetPsNRunrecrodXmlFileInfo assigns the RowIndex values and this
        /// method only sorts by them.
        /// </summary>
        public List<RunRecordsDataPojo> InitPsNRunrecord()
        {
            List<RunRecordsDataPojo> pojoFinalList = null;
            try
            {
                pojoFinalList = new List<RunRecordsDataPojo>();
                // OrderBy is a stable sort, so rows that end up with the same RowIndex keep the
                // order in which the model nodes were read.
                pojoFinalList = GetPsNRunrecrodXmlFileInfo().OrderBy(o => o.RowIndex).ToList();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw ex;
            }
            return pojoFinalList;
        }

        /// <summary>
        /// 初始化PsNRunRecordsService
        /// </summary>
        /// <returns></returns>
        public List<RunRecordsDataPojo> GetModelList()
        {
            // Rebuilds the grid from disk and overwrites the stored model list. Each step depends
            // on the one before: rows are created and placed in the tree file by file, run folders
            // then fill their result columns, dOFV is derived from those OFV values, and only then
            // is psn-runrecord.xml rewritten.
            List<RunRecordsDataPojo> modelDataRowList = null;
            List<RunRecordsDataPojo> pojoFinalList = null;
            try
            {
                modelDataRowList = new List<RunRecordsDataPojo>();
                pojoFinalList = new List<RunRecordsDataPojo>();

                // Models are the .mod files lying directly in the folder that holds the project
                // archive; subfolders are searched only later, for run results.
                string projectDirectory = Path.GetDirectoryName(EnvironmentManager.ZipFilePath);
                string[] modFileArr = Directory.GetFiles(projectDirectory, "*.mod", SearchOption.TopDirectoryOnly);
                // The order set by SortHelper matters: a row can attach only to a parent already
                // in modelDataRowList, so a model read before its base model stays at the top
                // level.
                Array.Sort(modFileArr, new SortHelper());
                // Counts the files handled so far; a root row gets RootNumber rowIndex + 1, so the
                // third file, if it is a root, gets 3.
                int rowIndex = 0;
                RunRecordsDataPojo dataRowPojo = null;
                foreach (string modFile in modFileArr)
                {
                    dataRowPojo = new RunRecordsDataPojo();
                    // Base info must come first, because SetRunRecordDynamicInfo reads
                    // dataRowPojo.Name for the Mod text and for parent matching. The row is added
                    // to the list only afterwards, so the list count used for its RowIndex
                    // excludes it and the shifting loop there never moves the row itself.
                    SetRunRecordBaseInfo(dataRowPojo, modFile);
                    SetRunRecordDynamicInfo(modelDataRowList, dataRowPojo, modFile, rowIndex);
                    modelDataRowList.Add(dataRowPojo);

                    rowIndex++;
                }
                // Run folders are scanned only after every row exists, since one folder can hold
                // results for several models. UpdateCalcdOFV needs the Ofv values this fills in,
                // and UpdateConfigFile with its default replaceModels then replaces every stored
                // model node with these rows.
                SannerModelDirectory(modelDataRowList, projectDirectory);
                UpdateCalcdOFV(modelDataRowList);
                UpdateConfigFile(modelDataRowList);

                pojoFinalList = modelDataRowList.OrderBy(o => o.RowIndex).ToList(); ;

            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw ex;
            }
            return pojoFinalList;
        }

        /// <summary>
        /// 获取绝对路径
        /// </summary>
        /// <param name="dataRowPojo"></param>
        /// <returns></returns>
        public string GetModelFilePath(RunRecordsDataPojo dataRowPojo)
        {
            // Returns an empty string unless the environment is in Project mode.
            string modelFilePath = string.Empty;
            string absPath = dataRowPojo.AbsPath;
            string relPath = dataRowPojo.RelPath;
            // Outcome over both sets of checks: if both files exist the project-relative path
            // wins, if only the absolute file exists absPath is used, if only the project file
            // exists its path is used, and if neither exists the result stays empty.
            if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
            {
                // The relative path is appended to the project folder with a backslash, so a
                // folder proj and rel-path run3.mod give proj\run3.mod.
                string projectModelFilePath = Path.GetDirectoryName(EnvironmentManager.ZipFilePath) + @"\" + relPath;
                if (FileHelper.FileExists(projectModelFilePath))
                {
                    modelFilePath = projectModelFilePath;
                }
                else if (FileHelper.FileExists(absPath))
                {
                    modelFilePath = absPath;
                }

                if (FileHelper.FileExists(absPath) && !FileHelper.FileExists(projectModelFilePath))
                {
                    modelFilePath = absPath;
                }
                else if (FileHelper.FileExists(projectModelFilePath) && !FileHelper.FileExists(absPath))
                {
                    modelFilePath = projectModelFilePath;
                }
            }
            return modelFilePath;
        }

        /// <summary>
        /// 获取模型中最大编号
        /// </summary>
        /// <returns></returns>
        public int GetMaxModelNoIndex()
        {
            // Returns 0 when the folder has no .mod file or when none of their short names
            // contains a digit.
            string[] modFileArr = Directory.GetFiles(Path.GetDirectoryName(EnvironmentManager.ZipFilePath), "*.mod", SearchOption.TopDirectoryOnly);
            int maxIndex = 0;
            string fileShortName = string.Empty;
            foreach (string modFile in modFileArr)
            {
                // A three-letter extension pattern such as *.mod can also return files whose
                // extension only begins with mod, so the exact suffix is checked again here.
                if (modFile.EndsWith(".mod"))
                {
                    fileShortName = FileHelper.GetFileShortName(modFile);
                    // The first run of digits in the short name is taken as the model number, for
                    // example 12 from "run12" and 3 from "run3.5".
                    string pattern = @"\d+";
                    if (RegexHelper.IsMatch(fileShortName, pattern))
                    {
                        // A run of digits too large for an int makes Convert.ToInt32 throw an
                        // OverflowException, which this method does not catch.
                        int tempIndex = Convert.ToInt32(RegexHelper.GetMatchValue(fileShortName, pattern));
                        if (tempIndex > maxIndex)
                        {
                            maxIndex = tempIndex;
                        }
                    }
                }
            }
            return maxIndex;
        }

        /// <summary>
        /// 复制模型，并扫描模型内容添加到模型配置文件中
        /// </summary>
        /// <param name="newModelNo"></param>
        /// <param name="selectedItem"></param>
        /// <returns></returns>
        public RunRecordsDataPojo AddCopyModel(string newModelNo, RunRecordsDataPojo selectedItem)
        {
            List<RunRecordsDataPojo> modelDataPojoList = null;
            RunRecordsDataPojo dataRowPojo = null;
            // Computed outside the try block, so an exception from building this path is not
            // caught and logged below. The copy is named newModelNo with a .mod extension in the
            // project folder.
            string newModelNoPath = Path.GetDirectoryName(EnvironmentManager.ZipFilePath) + @"\" + newModelNo + ".mod";
            try
            {
                modelDataPojoList = new List<RunRecordsDataPojo>();
                dataRowPojo = new RunRecordsDataPojo();
                // Only BaseOn, RootNumber, Dataset and Description are taken from the selected
                // row; result columns such as Ofv are not copied.
                dataRowPojo.BaseOn = selectedItem.BaseOn;
                dataRowPojo.Name = newModelNo;
                dataRowPojo.RootNumber = selectedItem.RootNumber;
                // One indent level deeper than the selected row: a selection with SapceCount 4
                // gives the copy 8.
                dataRowPojo.SapceCount = selectedItem.SapceCount + 4;
                dataRowPojo.AbsPath = newModelNoPath;
                dataRowPojo.RelPath = newModelNo + ".mod";
                dataRowPojo.Dataset = selectedItem.Dataset;
                dataRowPojo.Description = selectedItem.Description;
                // GetModText reads Name and SapceCount, so both must be set before this line.
                dataRowPojo.Mod = GetModText(dataRowPojo);
                if (selectedItem.Children == null)
                {
                    // The selected row's Children list is created here if it is missing, so the
                    // caller's row is changed even when it had no children; the new row itself is
                    // not added to it.
                    selectedItem.Children = new List<RunRecordsDataPojo>();
                }
                int tempCount = 0;
                GetListCount(selectedItem.Children, ref tempCount);
                // Placed after the selected row's descendants: a selection at RowIndex 3 with two
                // rows in its subtree gives 5.
                dataRowPojo.RowIndex = selectedItem.RowIndex + tempCount;
                modelDataPojoList.Add(dataRowPojo);

                // The list holds only the new row, so this loop visits just that row; its index is
                // at least its own and its RootNumber equals its own, so it is raised by one,
                // taking 5 to 6 in the example above.
                foreach (RunRecordsDataPojo item in modelDataPojoList)
                {
                    if (item.RowIndex >= dataRowPojo.RowIndex)
                    {
                        if (item.RootNumber.Equals(dataRowPojo.RootNumber))
                        {
                            item.RowIndex += 1;
                        }
                        else
                        {
                            item.RowIndex = modelDataPojoList.Count;
                        }
                    }
                }
                // The copy is appended to the stored models.
                UpdateConfigFile(modelDataPojoList, false);
            }
            catch (Exception ex)
            {
                // Only the message is logged; the caller still receives the row, possibly half
                // filled, even if the config file was not written.
                _logger.Error(ex.Message);
            }
            return dataRowPojo;
        }

        /// <summary>
        /// 新增模型
        /// </summary>
        public RunRecordsDataPojo AddNewModel(int maxIndex, int modelItemsCount, string newModelNo)
        {
            List<RunRecordsDataPojo> modelDataPojoList = null;
            RunRecordsDataPojo dataRowPojo = null;
            string newModelFileName = newModelNo + ".mod";
            string newModelAbsPath = Path.GetDirectoryName(EnvironmentManager.ZipFilePath) + @"\" + newModelFileName;
            try
            {
                modelDataPojoList = new List<RunRecordsDataPojo>();
                dataRowPojo = new RunRecordsDataPojo();
                dataRowPojo.Name = newModelNo;
                dataRowPojo.BaseOn = "";
                dataRowPojo.Dataset = "";
                // Mod is the next number after the largest found, so maxIndex 12 gives "13".
                // RootNumber is not assigned for a new model.
                dataRowPojo.Mod = (maxIndex + 1).ToString();
                // One past the given item count, so 10 existing items give RowIndex 11.
                dataRowPojo.RowIndex = modelItemsCount + 1;
                dataRowPojo.AbsPath = newModelAbsPath;
                dataRowPojo.RelPath = newModelFileName;
                dataRowPojo.SapceCount = 0;
                modelDataPojoList.Add(dataRowPojo);
                // The new model is appended to the stored models.
                UpdateConfigFile(modelDataPojoList, false);
            }
            catch (Exception ex)
            {
                // Failures are logged by message only, and the row built so far is still returned.
                _logger.Error(ex.Message);
            }
            return dataRowPojo;

        }/// <summary>
         /// 删除记录
         /// </summary>
         /// <param name="modelDataRowList"></param>
        public void DeleteSelectedModel(List<RunRecordsDataPojo> modelDataRowList)
        {
            // There is no try block here: if the document has no models element, modelElement is
            // null and the lookups below throw, so nothing is saved.
            XDocument psnRunDocument = ProjectHelper.GetInstance().Open(EnvironmentManager.ZipFilePath, "extensions/", "psn-runrecord.xml");
            XElement modelElement = psnRunDocument.Root.Element("models");

            foreach (RunRecordsDataPojo dataRowPojo in modelDataRowList)
            {
                // A node is removed only when it is found by the row's abs-path and rel-path; rows
                // with no stored node are skipped without error.
                if (LinqToXmlHelper.ValidateExistNodeByPath(modelElement, "model", dataRowPojo.AbsPath, dataRowPojo.RelPath))
                {
                    XElement psnRunRecordNode = LinqToXmlHelper.GetNodeByPath(modelElement, "model", dataRowPojo.AbsPath, dataRowPojo.RelPath);
                    if (psnRunRecordNode != null)
                    {
                        DeleteModelNode(psnRunRecordNode);
                    }
                }
            }
            // The whole edited document is written to a temp file first and then stored back into
            // the archive under the same entry name.
            string tempProjectPsNRunRecordFile = Common.ProjectTempDirectory + @"\psn-runrecord.xml";
            LinqToXmlHelper.Save(psnRunDocument, tempProjectPsNRunRecordFile);
            ProjectHelper.GetInstance().SavePsNRunrecordFile(EnvironmentManager.ZipFilePath, tempProjectPsNRunRecordFile, "psn-runrecord.xml");
        }
        /// <summary>
        /// 根据ModPath查找lst文件路径
        /// </summary>
        /// <param name="modFilePath"></param>
        /// <returns></returns>
        public string GetLstPathByModelPath(string modFilePath)
        {
            // Finds the lst entry in assets.xml whose model_abs_path equals modFilePath and
            // returns its resolved path, or an empty string when there is none.
            XDocument assetDocumment = ProjectHelper.GetInstance().OpenFile(EnvironmentManager.ZipFilePath, "assets.xml");
            return GetLstAssetsByModelPath(assetDocumment, modFilePath);
        }
        public string GetLstIdByModelPath(string modFilePath)
        {
            // Returns the same value as GetLstPathByModelPath: the lst entry's resolved path, not
            // its id attribute.
            XDocument assetDocumment = ProjectHelper.GetInstance().OpenFile(EnvironmentManager.ZipFilePath, "assets.xml");
            return GetLstAssetsByModelPath(assetDocumment, modFilePath);
        }

        private static string GetLstAssetsByModelPath(XDocument assetDocument, string keyFilePath)
        {
            string lstPath = string.Empty;
            XElement rootElement = assetDocument.Root;
            // The external, nonmem and results elements must all exist; any missing one makes this
            // chain throw a NullReferenceException.
            XElement resultElement = rootElement.Element("external").Element("nonmem").Element("results");
            if (resultElement.HasElements)
            {
                // The comparison is an exact, case-sensitive string match, and an lst element
                // lacking model_abs_path makes the query throw when it reaches it. When several
                // lst elements match, only the first is used.
                IEnumerable<XElement> lstElementQuery = from attach in resultElement.Elements("lst")
                                                        where attach.Attribute("model_abs_path").Value == keyFilePath
                                                        select attach;
                if (lstElementQuery.Count() > 0)
                {
                    lstPath = LinqToXmlHelper.GetRealPathWithElementAttrs(lstElementQuery.FirstOrDefault());
                }
            }
            return lstPath;
        }

        /// <summary>
        /// Writes the rows as model nodes of psn-runrecord.xml; with replaceModels they replace
        /// the stored ones, otherwise they are appended.
        /// </summary>
        private void UpdateConfigFile(List<RunRecordsDataPojo> modelDataRowList, bool replaceModels = true)
        {
            try
            {
                // assets.xml is loaded as well, because each inserted row may write its scanned
                // results into the matching lst element.
                XDocument psnRunrecordDocument = ProjectHelper.GetInstance().Open(EnvironmentManager.ZipFilePath, "extensions/", "psn-runrecord.xml");
                XDocument assetDocumment = ProjectHelper.GetInstance().OpenFile(EnvironmentManager.ZipFilePath, "assets.xml");

                XElement modelsElement = psnRunrecordDocument.Root.Element("models");
                // When replacing, all model nodes are removed before the rows are inserted, so
                // the list passed in becomes the complete stored set.
                if (replaceModels && modelsElement.HasElements)
                {
                    modelsElement.RemoveNodes();
                }
                // Rows are written in list order, so the stored order follows the caller's list;
                // GetModelList passes its rows in file order, before sorting by RowIndex.
                foreach (RunRecordsDataPojo dataRowPojo in modelDataRowList)
                {
                    InsertModelNode(assetDocumment, modelsElement, dataRowPojo);
                }
                // The same temp file name is reused on every save, so it is overwritten each time
                // before being copied into the archive.
                string tempProjectPsNRunrecordModifyFile = Common.ProjectTempDirectory + @"\psn-runrecord.xml";
                LinqToXmlHelper.Save(psnRunrecordDocument, tempProjectPsNRunrecordModifyFile);
                ProjectHelper.GetInstance().SavePsNRunrecordFile(EnvironmentManager.ZipFilePath, tempProjectPsNRunrecordModifyFile, "psn-runrecord.xml");


                ////更新assets.xml中model的属性
                string tempProjectAssetsModifyFile = Common.ProjectTempDirectory + @"\assets.xml";
                // Saved after the run-record file; if saving psn-runrecord.xml throws, assets.xml
                // is not written either.
                LinqToXmlHelper.Save(assetDocumment, tempProjectAssetsModifyFile);
                ProjectHelper.GetInstance().SaveFile(EnvironmentManager.ZipFilePath, tempProjectAssetsModifyFile, "assets.xml");
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw ex;
            }
        }

        private void InsertModelNode(XDocument assetDocument, XElement modelsElement, RunRecordsDataPojo dataRowPojo)
        {
            try
            {

                // Each insert makes a fresh id, so a full rewrite from GetModelList gives every
                // model node a new id.
                XElement modelElement = new XElement("model");
                modelElement.Add(new XAttribute("id", LinqToXmlHelper.GetNewUuid()));
                modelElement.Add(new XAttribute("name", dataRowPojo.Name));
                // Empty strings are written instead of leaving attributes out, because the readers
                // in this class call .Value on abs-path, rel-path, base_on and dataset-path
                // without null checks. Name has no such guard: a null Name makes the XAttribute
                // constructor throw.
                if (!string.IsNullOrEmpty(dataRowPojo.AbsPath))
                {
                    modelElement.Add(new XAttribute("abs-path", dataRowPojo.AbsPath));
                }
                else
                {
                    modelElement.Add(new XAttribute("abs-path", ""));
                }
                if (!string.IsNullOrEmpty(dataRowPojo.RelPath))
                {
                    modelElement.Add(new XAttribute("rel-path", dataRowPojo.RelPath));
                }
                else
                {
                    modelElement.Add(new XAttribute("rel-path", ""));
                }

                if (!string.IsNullOrEmpty(dataRowPojo.BaseOn))
                {
                    modelElement.Add(new XAttribute("base_on", dataRowPojo.BaseOn));
                }
                else
                {
                    modelElement.Add(new XAttribute("base_on", ""));
                }
                if (!string.IsNullOrEmpty(dataRowPojo.Dataset))
                {
                    modelElement.Add(new XAttribute("dataset-path", dataRowPojo.Dataset));
                }
                else
                {
                    modelElement.Add(new XAttribute("dataset-path", ""));
                }
                // Create and modify time are both taken when the node is inserted, so rewriting
                // the list resets each node's create-time.
                modelElement.Add(new XAttribute("create-time", LinqToXmlHelper.GetCurrentTime()));
                modelElement.Add(new XAttribute("modify-time", LinqToXmlHelper.GetCurrentTime()));
                // Empty outside Project mode or when neither candidate file exists; the plot key
                // and the lst lookup below then use that empty path.
                string keyFilePath = GetModelFilePath(dataRowPojo);
                XElement assetsElement = new XElement("assets");


                /////新增Plot节点信息
                string plotKeyModelStr = string.Concat(Path.GetFileNameWithoutExtension(EnvironmentManager.ZipFilePath), "-", Path.GetFileName(keyFilePath));
                // The plot key is the archive name without extension, a hyphen and the model file
                // name, so archive proj.zip and model run3.mod give proj-run3.mod; an empty
                // keyFilePath leaves just proj-.
                List<XElement> plotElementAssetsList = GetPlotAssetsByKey(assetDocument, plotKeyModelStr, "rel-dir");
                if (plotElementAssetsList != null)
                {
                    foreach (XElement element in plotElementAssetsList)
                    {
                        RunRecordsPlotPojo dataPlotPojo = new RunRecordsPlotPojo();
                        dataPlotPojo.Id = element.Attribute("id").Value;
                        dataPlotPojo.Name = element.Attribute("name").Value;
                        dataRowPojo.Plots.Add(dataPlotPojo);
                    }
                    if (dataRowPojo.Plots.Count > 0)
                    {
                        dataRowPojo.HasPlotFlag = true;
                    }
                }
                // The assets element is always added empty; the plots found above go only into the
                // row's Plots list, not into the XML.
                modelElement.Add(assetsElement);

                // UpdateLstScannerInfo copies the row's scanned results into the matching lst
                // element of assetDocument, which UpdateConfigFile saves afterwards.
                XElement lstElement = LinqToXmlHelper.GetLstAssetsByKey(assetDocument, keyFilePath);
                if (lstElement != null)
                {
                    UpdateLstScannerInfo(lstElement, dataRowPojo);
                }
                modelsElement.Add(modelElement);
            }
            catch (Exception ex)
            {
                // Rethrown, so UpdateConfigFile stops at the first failing row and neither file is
                // saved for that call.
                _logger.Error(ex.StackTrace);
                throw ex;
            }

        }
        /// <summary>
        /// Returns null when assets.xml has no plot elements at all, but an empty list when plots
        /// exist and none match; callers check for null and then for a zero count.
        /// </summary>
        private List<XElement> GetPlotAssetsByKey(XDocument assetDocument, string key, string attribute)
        {
            List<XElement> plotElementList = null;
            IEnumerable<XElement> plotElementQuery = assetDocument.Root.Element("plots").Elements("plot");
            if (plotElementQuery.FirstOrDefault() != null)
            {
                plotElementList = new List<XElement>();
                foreach (XElement plotElement in plotElementQuery)
                {
                    // A plot matches when any attach child has type nonmem-model together with the
                    // given key and attribute; it is added once however many of its attaches
                    // match. An attach missing type, key or attribute makes the query throw.
                    IEnumerable<XElement> plotAssetQuery = from attach in plotElement.Elements("attach")
                                                           where attach.Attribute("type").Value == "nonmem-model"
                                                           where attach.Attribute("key").Value == key
                                                           where attach.Attribute("attribute").Value == attribute
                                                           select attach;

                    if (plotAssetQuery.Count() > 0)
                    {
                        plotElementList.Add(plotElement);
                    }
                }
                return plotElementList;

            }
            return null;
        }

        private void UpdateModelNode(XDocument assetDocument, XElement element, RunRecordsDataPojo dataRowPojo)
        {
            try
            {
                // Updates an existing model node in place; its id and create-time are kept.
                element.SetAttributeValue("name", dataRowPojo.Name);
                // base_on and dataset-path are overwritten only with non-empty values, so clearing
                // them in the row keeps the stored ones. abs-path and rel-path are always set, and
                // SetAttributeValue removes an attribute when it is given null.
                if (!string.IsNullOrEmpty(dataRowPojo.BaseOn))
                {
                    element.SetAttributeValue("base_on", dataRowPojo.BaseOn);
                }
                if (!string.IsNullOrEmpty(dataRowPojo.Dataset))
                {
                    element.SetAttributeValue("dataset-path", dataRowPojo.Dataset);
                }
                element.SetAttributeValue("abs-path", dataRowPojo.AbsPath);
                element.SetAttributeValue("rel-path", dataRowPojo.RelPath);
                element.SetAttributeValue("modify-time", LinqToXmlHelper.GetCurrentTime());

                string keyFilePath = GetModelFilePath(dataRowPojo);
                XElement assetsElement = element.Element("assets");


                /////新增Plot节点信息
                List<XElement> plotElementAssetsList = LinqToXmlHelper.GetPlotAssetsByKey(assetDocument, keyFilePath);
                // Here plots are looked up through LinqToXmlHelper by the model path, not by the
                // archive-name key used in InsertModelNode, and they are appended to Plots without
                // clearing it first.
                if (plotElementAssetsList != null)
                {
                    RunRecordsPlotPojo dataPlotPojo = null;
                    foreach (XElement element2 in plotElementAssetsList)
                    {
                        dataPlotPojo = new RunRecordsPlotPojo();
                        dataPlotPojo.Id = element2.Attribute("id").Value;
                        dataPlotPojo.Name = element2.Attribute("name").Value;
                        dataRowPojo.Plots.Add(dataPlotPojo);
                    }
                    if (dataRowPojo.Plots.Count > 0)
                    {
                        dataRowPojo.HasPlotFlag = true;
                    }
                }
                XElement lstElement = LinqToXmlHelper.GetLstAssetsByKey(assetDocument, keyFilePath);
                if (lstElement != null)
                {
                    UpdateLstScannerInfo(lstElement, dataRowPojo);
                }

            }
            catch (Exception ex)
            {
                // Errors are logged by message only; attributes set before the failure stay
                // changed.
                _logger.Error(ex.Message);
            }
        }

        private static void DeleteModelNode(XElement element)
        {
            // Detaches the node from its parent; the caller saves the document.
            element.Remove();
        }

        private void SetRunRecordBaseInfo(RunRecordsDataPojo dataRow, string modFile)
        {
            // Name is the file's short name, which GetMod and the "run" plus number parent lookup
            // depend on; RelPath is the bare file name, since only top-level files are scanned.
            dataRow.Name = FileHelper.GetFileShortName(modFile);
            dataRow.AbsPath = modFile;
            dataRow.RelPath = FileHelper.GetFileName(modFile);
            dataRow.HasPlotFlag = false;
        }
        private void SetRunRecordDynamicInfo(List<RunRecordsDataPojo> dataRowList, RunRecordsDataPojo dataRow, string modFile, int rowIndex)
        {
            // If the helper returns null or an empty string, the else branch at the end makes the
            // row a root.
            string fileString = FileHelper.ReadTextFile(modFile);
            if (!string.IsNullOrEmpty(fileString))
            {
                // Takes the digits after "Based on:" and one whitespace character, so a line
                // "Based on: 7" gives "7"; a file with no such line is a root model.
                string basedOnNo = RegexHelper.GetMatchValue(fileString, @"(?<=Based on:\s)\d+");
                if (string.IsNullOrEmpty(basedOnNo))
                {
                    // A root goes after all rows read so far and starts its own tree: RootNumber
                    // is the file's position plus one, so 3 for the third file.
                    dataRow.RowIndex = dataRowList.Count;
                    dataRow.SapceCount = 0;
                    dataRow.Mod = GetMod(dataRow.Name);
                    dataRow.RootNumber = rowIndex + 1;
                    dataRow.BaseOn = "";
                }
                else
                {
                    dataRow.BaseOn = basedOnNo;
                    // Parents are matched by the name "run" plus the number, so "Based on: 7"
                    // attaches only to a row named exactly run7 that was read earlier.
                    RunRecordsDataPojo dataRowParent = GetParentRowInfo(dataRowList, "run" + basedOnNo);
                    if (dataRowParent == null)
                    {
                        // With no earlier parent the row is shown at top level and RootNumber is
                        // not set. The early return also skips reading Description and Dataset for
                        // it.
                        dataRow.RowIndex = dataRowList.Count + 1;
                        dataRow.SapceCount = 0;
                        dataRow.Mod = GetMod(dataRow.Name);
                        return;
                    }
                    dataRow.RootNumber = dataRowParent.RootNumber;
                    // One indent step of four spaces below the parent, so a parent at 4 gives 8.
                    dataRow.SapceCount = dataRowParent.SapceCount + 4;
                    dataRow.Mod = GetModText(dataRow);
                    ////原来存在子级关系，表示同属于一个主线的父子关系型的数据格式，
                    ////所以此时需要遍历原来父级的所有的子集个数，
                    ////用当前数据的父级的行索引+数量+1并重置子集的个数。
                    if (dataRowParent.Children == null)
                    {
                        dataRowParent.Children = new List<RunRecordsDataPojo>();
                    }

                    ///递归获取当前父级的数量
                    int tempCount = 0;
                    GetListCount(dataRowParent.Children, ref tempCount);
                    // Example: a parent at RowIndex 2 whose subtree already holds 3 rows puts the
                    // new row at 6.
                    dataRow.RowIndex = dataRowParent.RowIndex + 1 + tempCount;
                    // Rows at or after the new index in the same tree move down one place. Rows of
                    // other trees in that range are set to the list count, such as 10 when ten
                    // rows exist, which can give several rows the same index; the stable sort in
                    // GetModelList then keeps their list order.
                    foreach (RunRecordsDataPojo item in dataRowList)
                    {
                        if (item.RowIndex >= dataRow.RowIndex)
                        {
                            if (item.RootNumber.Equals(dataRow.RootNumber))
                            {
                                item.RowIndex += 1;
                            }
                            else
                            {
                                item.RowIndex = dataRowList.Count;
                            }

                        }
                    }
                    // Added to the parent's Children only after GetListCount ran, so the offset
                    // above counts just the rows that were there before this one.
                    dataRowParent.Children.Add(dataRow);
                }

                // \b ends the match at the last word boundary on the line, so "Description: base
                // model" followed by a line break yields "base model"; only the first line after
                // the label is taken.
                if (RegexHelper.IsMatch(fileString, @"(?<=Description:\s).+\b"))
                {
                    dataRow.Description = RegexHelper.GetMatchValue(fileString, @"(?<=Description:\s).+\b");
                }
                // Takes the first token after $DATA and spaces that contains a dot and an
                // extension, so "$DATA ../data/pk.csv IGNORE=@" gives "../data/pk.csv"; a tab
                // after $DATA does not match.
                if (RegexHelper.IsMatch(fileString, @"(?<=\$DATA[ ]+)\S+\.\w{1,}"))
                {
                    dataRow.Dataset = RegexHelper.GetMatchValue(fileString, @"(?<=\$DATA[ ]+)\S+\.\w{1,}");
                }
            }
            else
            {
                // Same placement as the root case above, but BaseOn is left unset here.
                dataRow.RowIndex = dataRowList.Count;
                dataRow.SapceCount = 0;
                dataRow.Mod = GetMod(dataRow.Name);
                dataRow.RootNumber = rowIndex + 1;
            }
        }
        private RunRecordsDataPojo GetParentRowInfo(List<RunRecordsDataPojo> modelDataRowList, string basedOn)
        {
            // Exact, case-sensitive name match. The loop does not stop early, so if two rows share
            // the name the last one is returned; null comes back when none matches.
            RunRecordsDataPojo parentDataRow = null;
            foreach (RunRecordsDataPojo item in modelDataRowList)
            {
                if (item.Name.Equals(basedOn))
                {
                    parentDataRow = item;
                }
            }
            return parentDataRow;
        }

        private string GetModText(RunRecordsDataPojo record)
        {
            // Builds the tree label: the model number after "└ ", padded on the left by SapceCount
            // spaces. For example, name run5 with SapceCount 4 gives "└ 5" of length 3, padded to
            // 7, which is four spaces followed by "└ 5".
            string tempIndex = GetMod(record.Name);
            string tempStr = "└ " + tempIndex;
            int count = tempStr.Length + record.SapceCount;
            return tempStr.PadLeft(count);
        }
        private void GetListCount(List<RunRecordsDataPojo> list, ref int count)
        {
            // Adds the number of all descendants, not just direct children, to count: children A,
            // having two children of its own, and B give 4. The caller must start count at 0, and
            // Children must form a tree, or the recursion never ends.
            foreach (RunRecordsDataPojo item in list)
            {
                count++;
                if (item.Children != null)
                {
                    GetListCount(item.Children, ref count);
                }
            }
        }

        private void SannerModelDirectory(List<RunRecordsDataPojo> dataRowList, string projectDirectory)
        {
            RunRecordsDataPojo dataRowPojo = new RunRecordsDataPojo();
            // Every direct subfolder of the project folder is checked, and one folder can match
            // several model rows.
            DirectoryInfo[] subDirectory = FileHelper.GetSubDirectorys(projectDirectory);
            // The flag marks a PsN run folder, one holding version_and_option_info.txt.
            bool isPsNDirectoryTemp = false;
            DateTime psnTempTime = DateTime.Now;
            foreach (DirectoryInfo directoryItem in subDirectory)
            {
                isPsNDirectoryTemp = false;
                // The file name comparison is exact and case-sensitive.
                foreach (FileInfo fileItem in directoryItem.GetFiles())
                {
                    if (fileItem.Name.Equals("version_and_option_info.txt"))
                    {
                        isPsNDirectoryTemp = true;
                        break;
                    }
                }
                if (isPsNDirectoryTemp)
                {
                    string pedictedFileString = FileHelper.ReadTextFile(directoryItem.FullName + @"\version_and_option_info.txt");
                    // The pattern needs a Windows line break after "Command:", so an info file
                    // with only \n line endings is skipped. The match starts after the first word
                    // of the next line and runs to its last mod, so "execute run3.mod run4.mod"
                    // gives "run3.mod run4.mod".
                    if (RegexHelper.IsMatch(pedictedFileString, @"(?<=Command:\r\n.+\s).+.mod"))
                    {
                        Dictionary<string, RunRecordsDataPojo> pojoDic = new Dictionary<string, RunRecordsDataPojo>();
                        List<string> pojoKeyList = new List<string>();
                        // Tokens are split on single spaces and compared with Name plus ".mod", so
                        // row run3 matches the token run3.mod, while a token carrying a folder
                        // prefix does not.
                        string[] commandModItems = RegexHelper.GetMatchValue(pedictedFileString, @"(?<=Command:\r\n.+\s).+.mod").TrimEnd('\r').Split(' ');
                        foreach (RunRecordsDataPojo recordsItem in dataRowList)
                        {
                            foreach (string str in commandModItems)
                            {
                                if ((recordsItem.Name + ".mod").Equals(str))
                                {
                                    // Keys follow the order of dataRowList, not of the command
                                    // line. A model named twice in the command makes
                                    // Dictionary.Add throw, which ends GetModelList with that
                                    // exception.
                                    pojoDic.Add(recordsItem.Name, recordsItem);
                                    pojoKeyList.Add(recordsItem.Name);
                                }
                            }
                        }
                        SetDetailInfo(pedictedFileString, directoryItem, psnTempTime, subDirectory, pojoDic, pojoKeyList);
                    }

                }
            }
        }

        private void SetDetailInfo(string fileContent, DirectoryInfo directoryItem, DateTime psnTempTime, DirectoryInfo[] subDirectory, Dictionary<string, RunRecordsDataPojo> pojoDic, List<string> pojoKeyList)
        {
            RunRecordsDataPojo dataRowPojoOld = null;
            // Only checks that at least one row matched; a folder whose command names no known
            // model is skipped.
            if (pojoDic.Count > 0 && pojoKeyList.Count > 0)
            {
                dataRowPojoOld = GetCurrentPojoObject(pojoDic, pojoKeyList[0]);
            }
            if(dataRowPojoOld== null)
            {
                return;
            }
            // The date after "Run started: " has " at " replaced by a space so DateTime.Parse can
            // read it; text it cannot parse makes it throw, and nothing on this path catches that
            // before GetModelList rethrows it.
            psnTempTime = DateTime.Parse(RegexHelper.GetMatchValue(fileContent, @"(?<=Run started: )[^?\n]+\b").Replace(" at ", " "));
            // The results file index is the first number in the model name found in command.txt,
            // so run5 gives raw_results_run5.csv; a name without digits falls back to index 1.
            var commandText = FileHelper.ReadTextFile(directoryItem.FullName + "\\command.txt");
            var commandModName = RegexHelper.GetMatchValue(commandText, @"^.*?(\b\w+.mod)");
            string modIndex = GetModIndex(commandModName.Replace(".mod", ""));
            string currentModPath = directoryItem.FullName + "\\raw_results_run" + modIndex + ".csv";
            // Contains is case-sensitive and searches the whole info file, so the word anywhere in
            // it switches to the results file under modelfit_dir1.
            if (fileContent.Contains("vpc"))
            {
                currentModPath = directoryItem.FullName + "\\modelfit_dir1\\raw_results.csv";
            }
            // Any folder whose info file mentions bootstrap returns here, so no results are read
            // from it; this check wins over the vpc one above.
            if (fileContent.Contains("bootstrap"))
            {
                currentModPath = directoryItem.FullName + "bootstrap_results.csv";
                return;
            }
            SetCurrentPojoObject(fileContent, directoryItem, currentModPath, pojoDic, pojoKeyList);
        }

        private RunRecordsDataPojo GetCurrentPojoObject(Dictionary<string, RunRecordsDataPojo> pojoDic, string key)
        {
            // Linear search by exact key; returns null when the key is absent rather than
            // throwing.
            foreach (KeyValuePair<string, RunRecordsDataPojo> item in pojoDic)
            {
                if (item.Key.Equals(key))
                {
                    return item.Value;
                }
            }
            return null;
        }

        private string GetModIndex(string path)
        {
            // Defaults to "1" when the name has no digits; otherwise the first number with one
            // optional decimal part is returned, so "run12" gives "12" and "run3.5" gives "3.5".
            string modIndex = "1";
            string fileShortName = FileHelper.GetFileShortName(path);
            string pattern = @"\d+\.?\d*";
            if (RegexHelper.IsMatch(fileShortName, pattern))
            {
                modIndex = RegexHelper.GetMatchValue(fileShortName, pattern).ToString();
            }
            return modIndex;
        }

        private void SetCurrentPojoObject(string fileContent, DirectoryInfo directoryItem, string currentModPath, Dictionary<string, RunRecordsDataPojo> pojoDic, List<string> pojoKeyList)
        {
            try
            {
                // Result rows come back grouped by model name, for the names in pojoKeyList.
                Dictionary<string, PsnRunRecordsPojo> recordDatas = FileHelper.ReadRunRecordFile(currentModPath, pojoKeyList);
                RunRecordsDataPojo recordsDataPojoTemp = null;
                PsnRunRecordsPojo psnRecordsPojo = null;
                // Counts dictionary entries, so the n-th entry is paired with folder NM_run n, the
                // second with NM_run2; this depends on the order in which ReadRunRecordFile added
                // the entries.
                int index = 0;
                foreach (KeyValuePair<string, PsnRunRecordsPojo> item in recordDatas)
                {
                    // A key missing from pojoDic gives null here and the first field access
                    // throws; the catch below then skips all remaining entries.
                    recordsDataPojoTemp = GetCurrentPojoObject(pojoDic, item.Key);
                    psnRecordsPojo = item.Value;
                    foreach (Dictionary<string, string> dicItem in psnRecordsPojo.RowDatas)
                    {
                        foreach (KeyValuePair<string, string> kvItem in dicItem)
                        {
                            // Header names may carry quote marks; these become spaces and are
                            // trimmed, so a quoted ofv header compares as plain ofv.
                            string key = kvItem.Key.Replace('"', ' ').Trim();
                            if (key.Equals("minimization_successful"))
                            {
                                // Flags are set only for the value "1" and never cleared, so once
                                // one result row or folder has set a flag, a later "0" does not
                                // reset it.
                                if (!string.IsNullOrEmpty(kvItem.Value))
                                {
                                    if (kvItem.Value.Equals("1"))
                                    {
                                        recordsDataPojoTemp.S = "S";
                                    }
                                }
                            }
                            else if (key.Equals("covariance_step_successful"))
                            {
                                if (!string.IsNullOrEmpty(kvItem.Value))
                                {
                                    if (kvItem.Value.Equals("1"))
                                    {
                                        recordsDataPojoTemp.C = "C";
                                    }
                                }
                            }
                            else if (key.Equals("estimate_near_boundary"))
                            {
                                if (!string.IsNullOrEmpty(kvItem.Value))
                                {
                                    if (kvItem.Value.Equals("1"))
                                    {
                                        recordsDataPojoTemp.B = "B";
                                    }
                                }
                            }
                            else if (key.Equals("significant_digits"))
                            {
                                // Sig, Method and Ofv are overwritten by each result row, so the
                                // last row read wins.
                                recordsDataPojoTemp.Sig = kvItem.Value;
                            }
                            else if (key.Equals("est_methods"))
                            {
                                recordsDataPojoTemp.Method = kvItem.Value;
                            }
                            else if (key.Equals("ofv"))
                            {
                                // NA becomes an empty Ofv. Other values are parsed with the
                                // current culture and formatted with group separators and three
                                // decimals, so 1234.5678 gives 1,234.568 under an English culture.
                                // A value that is not a number throws and ends this method through
                                // the catch.
                                if (kvItem.Value.Equals("NA"))
                                {
                                    recordsDataPojoTemp.Ofv = "";
                                }
                                else
                                {
                                    recordsDataPojoTemp.Ofv = String.Format("{0:N3}", Convert.ToDecimal(kvItem.Value));
                                }
                            }
                        }
                    }
                    // Paths default to NM_runN directly inside the run folder; for vpc runs they
                    // move under modelfit_dir1.
                    string psnLstAbsPath = directoryItem.FullName + @"\NM_run" + (index + 1) + @"\psn.lst";
                    recordsDataPojoTemp.PsnXmlAbsPath = directoryItem.FullName + @"\NM_run" + (index + 1) + @"\psn.xml";
                    recordsDataPojoTemp.PsnXmlRelPath = directoryItem.Name + @"\NM_run" + (index + 1) + @"\psn.xml";
                    if (fileContent.Contains("vpc") || fileContent.Contains("bootstrap"))
                    {
                        psnLstAbsPath = directoryItem.FullName + @"\modelfit_dir1\NM_run" + (index + 1) + @"\psn.lst";
                        recordsDataPojoTemp.PsnXmlAbsPath = directoryItem.FullName + @"\modelfit_dir1\NM_run" + (index + 1) + @"\psn.xml";
                        recordsDataPojoTemp.PsnXmlRelPath = directoryItem.Name + @"\modelfit_dir1\NM_run" + (index + 1) + @"\psn.xml";
                    }
                    // The ID and observation counts, and the lst entry in assets.xml, are updated
                    // only when psn.lst exists.
                    if (FileHelper.FileExists(psnLstAbsPath))
                    {
                        string lstFileContent = FileHelper.ReadTextFile(psnLstAbsPath);
                        // Each count is the text after its label up to the last word boundary on
                        // that line, trimmed afterwards.
                        var noId = RegexHelper.GetMatchValue(lstFileContent, @"(?<=TOT. NO. OF INDIVIDUALS:)[^?\n]+\b");
                        var noObs = RegexHelper.GetMatchValue(lstFileContent, @"(?<=TOT. NO. OF OBS RECS:)[^?\n]+\b");
                        recordsDataPojoTemp.NoId = noId.Trim();
                        recordsDataPojoTemp.NoObs = noObs.Trim();
                        // Skipped only when both counts are empty; with one count missing the text
                        // becomes, for example, "40 / ".
                        if (!(string.IsNullOrEmpty(recordsDataPojoTemp.NoId) && string.IsNullOrEmpty(recordsDataPojoTemp.NoObs)))
                        {
                            recordsDataPojoTemp.IDAndObs = recordsDataPojoTemp.NoId + " / " + recordsDataPojoTemp.NoObs;
                        }



                        // The lst entry is pointed at NM_runN\psn.xml directly under the run
                        // folder, whatever path was chosen above for vpc runs.
                        string psnXmlPath = directoryItem.FullName + @"\NM_run" + (index + 1) + @"\psn.xml";
                        string psnXmlRelPath = directoryItem.Name + @"\NM_run" + (index + 1) + @"\psn.xml";
                        // Must equal the model_abs_path stored in assets.xml for
                        // UpdateLstNodeInProject to update the existing entry; otherwise a new lst
                        // element is added.
                        string modelFilePath = Path.GetDirectoryName(EnvironmentManager.ZipFilePath) + @"\" + recordsDataPojoTemp.Name + ".mod";
                        // Each call opens, edits and saves assets.xml on its own, so every result
                        // entry that has a psn.lst writes the archive once.
                        UpdateLstNode(modelFilePath, psnXmlPath, psnXmlRelPath);
                    }
                    index++;
                }
            }
            catch (Exception em)
            {
                _logger.Error(em.Message);
            }
        }


        private void UpdateLstNode(string modFilePath, string lstAbsPath, string lstRelPath)
        {
            // Loads assets.xml, updates or adds the lst entry for modFilePath, then stores it back
            // through the temp folder.
            XDocument assetDocument = ProjectHelper.GetInstance().OpenFile(EnvironmentManager.ZipFilePath, "assets.xml");
            UpdateLstNodeInProject(assetDocument, modFilePath, lstAbsPath, lstRelPath);
            string projectAssetTempFilePath = Common.ProjectTempDirectory + @"\assets.xml";
            LinqToXmlHelper.Save(assetDocument, projectAssetTempFilePath);
            ProjectHelper.GetInstance().SaveFile(EnvironmentManager.ZipFilePath, projectAssetTempFilePath, "assets.xml");
        }

        /// <summary>
        /// 更新dOFV计算结果的值
        /// </summary>
        /// <param name="modelDataRowList"></param>
        private void UpdateCalcdOFV(List<RunRecordsDataPojo> modelDataRowList)
        {
            try
            {
                // dOFV is the row's Ofv minus its parent's, with an empty parent Ofv counted as 0,
                // so 1,200.500 under a parent at 1,234.568 gives -34.068. Rows without a found
                // parent or without an Ofv keep their Dofv unchanged.
                foreach (RunRecordsDataPojo modelPojo in modelDataRowList)
                {
                    if ((modelPojo.BaseOn != null) && (!string.IsNullOrEmpty(modelPojo.BaseOn)))
                    {
                        RunRecordsDataPojo parentDataRow = GetParentRowInfo(modelDataRowList, "run" + modelPojo.BaseOn);
                        if (parentDataRow != null && !string.IsNullOrEmpty(modelPojo.Ofv))
                        {
                            Decimal srcVal = 0;
                            if (!string.IsNullOrEmpty(parentDataRow.Ofv))
                            {
                                // Convert.ToDecimal accepts the group separators written by
                                // SetCurrentPojoObject under the same culture, so the formatted
                                // values parse back.
                                srcVal = Convert.ToDecimal(parentDataRow.Ofv);
                            }
                            modelPojo.Dofv = string.Format("{0:N3}", (Convert.ToDecimal(modelPojo.Ofv) - srcVal));
                        }
                    }
                }
            }
            catch (Exception em)
            {
                // A failure is logged and stops the loop, leaving the later rows without dOFV.
                _logger.Error(em.Message);
            }
        }

        private List<RunRecordsDataPojo> GetModelDataRowList(XDocument assetDocumment, XDocument psnRunrecordDocument)
        {
            RunRecordsDataPojo dataRowPojo = null;
            // Every model node in the document becomes a row; name, abs-path, rel-path and base_on
            // must all be present, or .Value throws.
            List<RunRecordsDataPojo> dataRowPojoOriginal = new List<RunRecordsDataPojo>();
            List<RunRecordsDataPojo> dataRowPojoFinal = new List<RunRecordsDataPojo>();

            /////新增Model节点信息
            IEnumerable<XElement> modelElementQuery = LinqToXmlHelper.GetNodesByName(psnRunrecordDocument, "model");
            if (modelElementQuery.Count() > 0)
            {
                foreach (XElement element in modelElementQuery)
                {
                    dataRowPojo = new RunRecordsDataPojo();
                    dataRowPojo.Name = element.Attribute("name").Value;
                    dataRowPojo.AbsPath = element.Attribute("abs-path").Value;
                    dataRowPojo.RelPath = element.Attribute("rel-path").Value;
                    dataRowPojo.BaseOn = element.Attribute("base_on").Value;
                    string modelAbsPath = LinqToXmlHelper.GetRealPathWithElementAttrs(element);

                    /////新增Plot节点信息
                    List<XElement> plotElementAssetsList = LinqToXmlHelper.GetPlotAssetsByKey(assetDocumment, modelAbsPath);
                    if (plotElementAssetsList != null)
                    {
                        RunRecordsPlotPojo dataPlotPojo = null;
                        foreach (XElement element2 in plotElementAssetsList)
                        {
                            dataPlotPojo = new RunRecordsPlotPojo();
                            dataPlotPojo.Id = element2.Attribute("id").Value;
                            dataPlotPojo.Name = element2.Attribute("name").Value;
                            dataRowPojo.Plots.Add(dataPlotPojo);
                        }
                        if (dataRowPojo.Plots.Count > 0)
                        {
                            dataRowPojo.HasPlotFlag = true;
                        }
                    }
                    XElement lstElement = LinqToXmlHelper.GetLstAssetsByKey(assetDocumment, modelAbsPath);
                    if (lstElement != null)
                    {
                        // The lst element must have every attribute read here;
                        // UpdateLstNodeInProject creates them all, so entries it added qualify.
                        dataRowPojo.NoId = lstElement.Attribute("no-id").Value;
                        dataRowPojo.Method = lstElement.Attribute("method").Value;
                        dataRowPojo.Dataset = lstElement.Attribute("dataset-path").Value;
                        dataRowPojo.NoObs = lstElement.Attribute("no-obs").Value;
                        dataRowPojo.Ofv = lstElement.Attribute("ofv").Value;
                        dataRowPojo.S = lstElement.Attribute("success").Value;
                        dataRowPojo.Dofv = lstElement.Attribute("dofv").Value;
                        dataRowPojo.Sig = lstElement.Attribute("significant-digits").Value;
                        dataRowPojo.Notes = lstElement.Attribute("notes").Value;
                        dataRowPojo.ModelAbsPath = lstElement.Attribute("model_abs_path").Value;
                        dataRowPojo.PsnXmlAbsPath = lstElement.Attribute("abs-path").Value;
                        dataRowPojo.PsnXmlRelPath = lstElement.Attribute("rel-path").Value;
                    }
                    dataRowPojoOriginal.Add(dataRowPojo);
                    // RowIndex is not assigned in this method, so while all rows share one value
                    // the stable sort leaves them in document order; the sort after the final row
                    // is the one returned.
                    dataRowPojoFinal = dataRowPojoOriginal.OrderBy(o => o.RowIndex).ToList();
                }
            }
            return dataRowPojoFinal;
        }

        private void UpdateLstNodeInProject(XDocument assetDocument, string modFilePath, string absPath, string relPath)
        {
            XElement rootElement = assetDocument.Root;

            // Looks for an lst element whose model_abs_path equals modFilePath exactly; only the
            // first match is updated.
            IEnumerable<XElement> lstElementQuery = from lstNode in rootElement.Element("external").Element("nonmem").Element("results").Elements("lst")
                                                    where lstNode.Attribute("model_abs_path").Value == modFilePath
                                                    select lstNode;
            if (lstElementQuery.Count() > 0)
            {
                XElement lstElement = lstElementQuery.FirstOrDefault();
                // Only the source, paths and modify-time change; result attributes such as ofv
                // keep their stored values.
                lstElement.Attribute("from").SetValue("psn");
                lstElement.Attribute("model_abs_path").SetValue(modFilePath);
                lstElement.Attribute("abs-path").SetValue(absPath);
                lstElement.Attribute("rel-path").SetValue(relPath);
                lstElement.Attribute("modify-time").SetValue(LinqToXmlHelper.GetCurrentTime());
            }
            else
            {
                XElement rootResultsElement = rootElement.Element("external").Element("nonmem").Element("results");
                // Times come from the result file at absPath; if that file does not exist,
                // FileInfo reports a placeholder date instead of throwing.
                FileInfo fileInfo = new FileInfo(absPath);
                string newId = LinqToXmlHelper.GetNewUuid();
                // The new element carries every result attribute, empty, so later readers and
                // UpdateLstScannerInfo find them all present.
                rootResultsElement.Add(new XElement("lst",
                        new XAttribute("id", newId),
                        new XAttribute("from", "psn"),
                        new XAttribute("model_abs_path", modFilePath),
                        new XAttribute("abs-path", absPath),
                        new XAttribute("rel-path", relPath),
                        new XAttribute("no-id", ""),
                        new XAttribute("method", ""),
                        new XAttribute("no-obs", ""),
                        new XAttribute("ofv", ""),
                        new XAttribute("dofv", ""),
                        new XAttribute("aic", ""),
                        new XAttribute("bic", ""),
                        new XAttribute("success", ""),
                        new XAttribute("boundry", ""),
                        new XAttribute("covariance-step", ""),
                        new XAttribute("significant-digits", ""),
                        new XAttribute("notes", ""),
                        new XAttribute("create-time", fileInfo.CreationTime.ToString("yyyy-MM-dd HH:mm:ss")),
                        new XAttribute("modify-time", fileInfo.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss"))
                        ));
            }
        }
        /// <summary>
        /// 更新Lst节点信息
        /// </summary>
        /// <param name="lstElement"></param>
        /// <param name="dataRowPojo"></param>
        private void UpdateLstScannerInfo(XElement lstElement, RunRecordsDataPojo dataRowPojo)
        {
            // Copies only non-empty values, so an empty field in the row never clears a stored
            // one. Dofv and Dataset are not written here. Each attribute must already exist on the
            // element, or SetValue is called on null.
            if (!string.IsNullOrEmpty(dataRowPojo.NoId))
            {
                lstElement.Attribute("no-id").SetValue(dataRowPojo.NoId);
            }
            if (!string.IsNullOrEmpty(dataRowPojo.Method))
            {
                lstElement.Attribute("method").SetValue(dataRowPojo.Method);
            }
            if (!string.IsNullOrEmpty(dataRowPojo.NoObs))
            {
                lstElement.Attribute("no-obs").SetValue(dataRowPojo.NoObs);
            }
            if (!string.IsNullOrEmpty(dataRowPojo.Ofv))
            {
                lstElement.Attribute("ofv").SetValue(dataRowPojo.Ofv);
            }
            if (!string.IsNullOrEmpty(dataRowPojo.Aic))
            {
                lstElement.Attribute("aic").SetValue(dataRowPojo.Aic);
            }
            if (!string.IsNullOrEmpty(dataRowPojo.Bic))
            {
                lstElement.Attribute("bic").SetValue(dataRowPojo.Bic);
            }
            if (!string.IsNullOrEmpty(dataRowPojo.S))
            {
                lstElement.Attribute("success").SetValue(dataRowPojo.S);
            }
            if (!string.IsNullOrEmpty(dataRowPojo.B))
            {
                lstElement.Attribute("boundry").SetValue(dataRowPojo.B);
            }
            if (!string.IsNullOrEmpty(dataRowPojo.C))
            {
                lstElement.Attribute("covariance-step").SetValue(dataRowPojo.C);
            }
            if (!string.IsNullOrEmpty(dataRowPojo.Sig))
            {
                lstElement.Attribute("significant-digits").SetValue(dataRowPojo.Sig);
            }
            if (!string.IsNullOrEmpty(dataRowPojo.Notes))
            {
                lstElement.Attribute("notes").SetValue(dataRowPojo.Notes);
            }
        }
        /// <summary>
        /// 当前Project环境切换时读取PsN-Runrecord.xml文件
        /// </summary>
        /// <returns></returns>
        private List<RunRecordsDataPojo> GetPsNRunrecrodXmlFileInfo()
        {
            List<RunRecordsDataPojo> dataRowList = null;
            try
            {
                dataRowList = new List<RunRecordsDataPojo>();
                // Same tree building as SetRunRecordDynamicInfo, but the base model number comes
                // from each node's base_on attribute and nodes are taken in document order instead
                // of file order.
                XDocument psnRunRecordDocument = ProjectHelper.GetInstance().Open(EnvironmentManager.ZipFilePath, "extensions/", "psn-runrecord.xml");
                XDocument assetDocumment = ProjectHelper.GetInstance().OpenFile(EnvironmentManager.ZipFilePath, "assets.xml");
                XElement modelElement = psnRunRecordDocument.Root.Element("models");
                // If the models element is missing, modelElement is null and this check throws,
                // which the catch logs and rethrows.
                if (modelElement.HasElements)
                {
                    RunRecordsDataPojo dataRowPojo = null;
                    int rowIndex = 0;
                    foreach (XElement item in modelElement.Elements("model"))
                    {
                        dataRowPojo = new RunRecordsDataPojo();
                        dataRowPojo.Name = item.Attribute("name").Value;
                        dataRowPojo.AbsPath = item.Attribute("abs-path").Value;
                        dataRowPojo.RelPath = item.Attribute("rel-path").Value;
                        dataRowPojo.Dataset = item.Attribute("dataset-path").Value;
                        // Resolved path, used below both to read the .mod file and to find its lst
                        // entry.
                        string modFileAbsPath = LinqToXmlHelper.GetRealPathWithElementAttrs(item);

                        dataRowPojo.BaseOn = item.Attribute("base_on").Value;
                        if (string.IsNullOrEmpty(dataRowPojo.BaseOn))
                        {
                            dataRowPojo.RowIndex = dataRowList.Count;
                            dataRowPojo.SapceCount = 0;
                            dataRowPojo.Mod = GetMod(dataRowPojo.Name);
                            // rowIndex counts nodes read, so a root's RootNumber is its node
                            // position plus one.
                            dataRowPojo.RootNumber = rowIndex + 1;
                        }
                        else
                        {
                            RunRecordsDataPojo dataRowParent = GetParentRowInfo(dataRowList, "run" + dataRowPojo.BaseOn);
                            if (dataRowParent == null)
                            {
                                // Parent not read yet: shown at top level without a RootNumber;
                                // unlike the file scan, description and results are still read
                                // below.
                                dataRowPojo.RowIndex = dataRowList.Count + 1;
                                dataRowPojo.SapceCount = 0;
                                dataRowPojo.Mod = GetMod(dataRowPojo.Name);
                            }
                            else
                            {
                                dataRowPojo.RootNumber = dataRowParent.RootNumber;
                                dataRowPojo.SapceCount = dataRowParent.SapceCount + 4;
                                dataRowPojo.Mod = GetModText(dataRowPojo);
                                if (dataRowParent.Children == null)
                                {
                                    dataRowParent.Children = new List<RunRecordsDataPojo>();
                                }
                                int tempCount = 0;
                                GetListCount(dataRowParent.Children, ref tempCount);
                                // Same placement rule as the file scan: the parent's RowIndex plus
                                // one plus the rows already in its subtree.
                                dataRowPojo.RowIndex = dataRowParent.RowIndex + 1 + tempCount;

                                foreach (RunRecordsDataPojo item1 in dataRowList)
                                {
                                    if (item1.RowIndex >= dataRowPojo.RowIndex)
                                    {
                                        if (item1.RootNumber.Equals(dataRowPojo.RootNumber))
                                        {
                                            item1.RowIndex += 1;
                                        }
                                        else
                                        {
                                            item1.RowIndex = dataRowList.Count;
                                        }
                                    }
                                }
                                dataRowParent.Children.Add(dataRowPojo);
                            }
                        }

                        // Description, results and plots are filled only for models whose file
                        // still exists; other rows keep just the stored attributes.
                        if (FileHelper.FileExists(modFileAbsPath))
                        {
                            string modFileContent = FileHelper.ReadTextFile(modFileAbsPath);
                            if (RegexHelper.IsMatch(modFileContent, @"(?<=Description:\s).+\b"))
                            {
                                dataRowPojo.Description = RegexHelper.GetMatchValue(modFileContent, @"(?<=Description:\s).+\b");
                            }
                            XElement lstElement = LinqToXmlHelper.GetLstAssetsByKey(assetDocumment, modFileAbsPath);
                            if (lstElement != null)
                            {
                                dataRowPojo.NoId = lstElement.Attribute("no-id").Value;
                                dataRowPojo.NoObs = lstElement.Attribute("no-obs").Value;
                                // Always built here, so two empty counts give " / ".
                                dataRowPojo.IDAndObs = dataRowPojo.NoId + " / " + dataRowPojo.NoObs;
                                dataRowPojo.Method = lstElement.Attribute("method").Value;
                                dataRowPojo.Ofv = lstElement.Attribute("ofv").Value;
                                dataRowPojo.Dofv = lstElement.Attribute("dofv").Value;
                                dataRowPojo.Aic = lstElement.Attribute("aic").Value;
                                dataRowPojo.Bic = lstElement.Attribute("bic").Value;
                                dataRowPojo.S = lstElement.Attribute("success").Value;
                                dataRowPojo.B = lstElement.Attribute("boundry").Value;
                                dataRowPojo.C = lstElement.Attribute("covariance-step").Value;
                                dataRowPojo.Sig = lstElement.Attribute("significant-digits").Value;
                                dataRowPojo.Notes = lstElement.Attribute("notes").Value;
                                dataRowPojo.ModelAbsPath = lstElement.Attribute("model_abs_path").Value;
                                dataRowPojo.PsnXmlAbsPath = lstElement.Attribute("abs-path").Value;
                                dataRowPojo.PsnXmlRelPath = lstElement.Attribute("rel-path").Value;
                            }
                            /////新增Plot节点信息
                            string modelFilePath = GetModelFilePath(dataRowPojo);
                            // Same plot key as in InsertModelNode, such as proj-run3.mod.
                            string plotKeyModelStr = string.Concat(Path.GetFileNameWithoutExtension(EnvironmentManager.ZipFilePath), "-", Path.GetFileName(modelFilePath));
                            List<XElement> plotElementAssetsList = GetPlotAssetsByKey(assetDocumment, plotKeyModelStr, "rel-dir");
                            if (plotElementAssetsList != null)
                            {
                                RunRecordsPlotPojo dataPlotPojo = null;
                                foreach (XElement element2 in plotElementAssetsList)
                                {
                                    dataPlotPojo = new RunRecordsPlotPojo();
                                    dataPlotPojo.Id = element2.Attribute("id").Value;
                                    dataPlotPojo.Name = element2.Attribute("name").Value;
                                    dataRowPojo.Plots.Add(dataPlotPojo);
                                }
                                if (dataRowPojo.Plots.Count > 0)
                                {
                                    dataRowPojo.HasPlotFlag = true;
                                }
                            }
                        }
                        dataRowList.Add(dataRowPojo);
                        rowIndex++;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.StackTrace);
                throw ex;
            }
            return dataRowList;
        }
        /// <summary>
        /// Returns the name unchanged unless it starts with run and contains a digit; then the
        /// first number with one optional decimal part is returned, so run12 gives 12, while base1
        /// stays base1.
        /// </summary>
        private string GetMod(string name)
        {
            string mod = name;
            string pattern = @"\d+\.?\d*";
            if (name.StartsWith("run") && RegexHelper.IsMatch(name, pattern))
            {
                mod = RegexHelper.GetMatchValue(name, pattern);
            }
            return mod;
        }
    }
}
