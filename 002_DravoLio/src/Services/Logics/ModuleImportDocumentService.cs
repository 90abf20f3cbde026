/*
 * Builds the module catalogue from an XML module-list file and turns a workflow's environment
 * parameters into a saved .masjson file inside a project. LoadModuleList walks modules, then
 * either type groups that hold algorithms or algorithms that stand directly under the module, and
 * uses XElemenTToMapModuleMapParam for each mapping parameter. JsonDeserializeToMasjson makes two
 * XML-RPC calls in order: JsonDeserialize, then FetchParams. It trims and completes the returned
 * params, rewrites nested id fields with ConvertIdToSort, writes a temp file and stores it in the
 * project. Both RPC helpers share one proxy and set its Url just before each call.
 */
using CookComputing.XmlRpc;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Handlers;
using DravoLio.Utilities.Helpers;
using DravoLio.ViewModels;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace DravoLio.Services.Logics
{
    /// <summary>
    /// 模块导入文档 - 服务操作层
    /// </summary>
    public class ModuleImportDocumentService : IModuleImportDocumentService
    {
        #region 私有属性和变量

        /// <summary>
        /// One proxy instance serves every RPC helper in this class. Each helper sets Url to its
        /// own endpoint path right before calling, so a call must never rely on the Url a previous
        /// call left behind.
        /// </summary>
        private XmlRpcHandler.IModuleImporterXmlRpcProxy _moduleProxy = XmlRpcHandler.GetModuleImporterProxy();

        #endregion

        /// <summary>
        /// 初始化模块映射数据参数
        /// </summary>
        /// <param name="mapNode"></param>
        /// <returns></returns>
        private ModuleMapParam XElemenTToMapModuleMapParam(XElement mapNode)
        {
            // All five attributes must be present, because Attribute returns null for a missing
            // one and reading Value on it throws NullReferenceException.
            var key = mapNode.Attribute("key").Value;
            var name = mapNode.Attribute("name").Value;
            var unit = mapNode.Attribute("unit").Value;
            var mulit = mapNode.Attribute("isMulit").Value;
            var necessary = mapNode.Attribute("isNecessary").Value;
            // Each flag becomes true only for the exact, case-sensitive text "True". "true", "1"
            // or any other text leaves it false.
            var hasUnit = false;
            // The "unit" attribute sets the constructor's hasUnit flag and "isNecessary" its
            // isNecessary flag. Keep this mapping in step with the XML schema.
            if (unit=="True")
            {
                hasUnit = true;
            }
            var isMulit = false;
            if (mulit == "True")
            {
                isMulit = true;
            }
            var isNecessary = false;
            if (necessary == "True")
            {
                isNecessary = true;
            }

            // The constructor takes name before key, the reverse of the order they are read above.
            // The last argument is always an empty string here.
            return new ModuleMapParam( name, key, hasUnit, isMulit, isNecessary,"");
           
        }
        #region 得到模块列表数据结构

        /// <summary>
        /// 获取模块列表
        /// </summary>
        /// <param name="XmlPath">模块列表路径</param>
        /// <returns></returns>
        public ObservableCollection<KeyValuePair<string, ObservableCollection<ModuleGroup>>> LoadModuleList(string XmlPath)
        {
            // A missing file is reported by exception rather than by an empty result, so callers
            // have to catch it.
            if (!File.Exists(XmlPath))
            {
                throw new FileNotFoundException();
            }

            ObservableCollection<KeyValuePair<string, ObservableCollection<ModuleGroup>>> moduleDataGrid =
                new ObservableCollection<KeyValuePair<string, ObservableCollection<ModuleGroup>>>();

            var moduleListXDocument = XDocument.Load(XmlPath);
            // The root element must be named module-list, or Element returns null and the loop
            // throws. Every child of the root is read as a module, whatever its element name, and
            // must carry name and key attributes.
            var moduleListpropertys = moduleListXDocument.Element("module-list");
            foreach (var moduleNode in moduleListpropertys.Elements())
            {
                //模块名称
                var moduleName = moduleNode.Attribute("name").Value; 
                //模块
                var moduleKey = moduleNode.Attribute("key").Value; 

                // The pair is added to the result before its group collection is filled. It holds
                // a reference to moduleSubGrid, so groups added later still show under this
                // module. A module with neither type nor algorithm children keeps an empty
                // collection.
                ObservableCollection<ModuleGroup> moduleSubGrid = new ObservableCollection<ModuleGroup>();
                KeyValuePair<string, ObservableCollection<ModuleGroup>> module =
                    new KeyValuePair<string, ObservableCollection<ModuleGroup>>(moduleName, moduleSubGrid);
                moduleDataGrid.Add(module);

                // There are two layouts. If a module has type children, each type becomes one
                // group holding several Algorithm objects, and any algorithm elements placed
                // directly under the module are ignored. Otherwise each direct algorithm child
                // becomes a group of its own (else branch).
                var moduleSubList = moduleNode.Elements("type");
                if (moduleSubList.Count() != 0)
                {
                    foreach (var moduleSubNode in moduleNode.Elements("type"))
                    {
                        #region 子节点

                        ModuleGroup ModuleGroup = new ModuleGroup();

                        ModuleGroup.Name = moduleSubNode.Attribute("name").Value;

                        //算法
                        var moduleAlgList = moduleSubNode.Elements("algorithm");
                        if (moduleAlgList.Count() != 0)
                        {
                            foreach (var moduleSubAlgNode in moduleAlgList)
                            {
                                #region 算法节点

                                var algorithmName = moduleSubAlgNode.Attribute("name").Value;
                                var algorithmKey = moduleSubAlgNode.Attribute("key").Value;
                                Dictionary<string, string> dic = new Dictionary<string, string>();
                                var algorithmDescriptions = moduleSubAlgNode.Element("descriptions");
                                if (algorithmDescriptions != null && algorithmDescriptions.HasElements)
                                {
                                    foreach (var algorithmDescription in algorithmDescriptions.Elements("description"))
                                    {
                                        // Description names must be unique within one algorithm,
                                        // because Dictionary.Add throws ArgumentException on a
                                        // repeated name.
                                        dic.Add(algorithmDescription.Attribute("name").Value,algorithmDescription.Attribute("value").Value);
                                    }

                                }
                                // The parent module key is passed in, so each algorithm knows its
                                // module even in this layout, where the loop sets no Key or
                                // ModuleKey on the group itself.
                                Algorithm algorithm = new Algorithm(algorithmName, algorithmKey,moduleKey, dic);

                                //算法模块参数获取
                                var algorithmMapList = moduleSubAlgNode.Element("map-list");
                                if (algorithmMapList!=null && algorithmMapList.HasElements)
                                {
                                    // Each child of map-list is one named mapping. Its element
                                    // name becomes the dictionary key and its children become
                                    // ModuleMapParam entries. For example, an out1 element holding
                                    // two parameter elements yields key "out1" with two
                                    // parameters.
                                    foreach (var outputMapModelList in algorithmMapList.Elements())
                                    {
                                        //indext：从模块输出到algorithmB转换参数；
                                        algorithm.ModuleMapDic.Add(outputMapModelList.Name.ToString(), new ObservableCollection<ModuleMapParam>());
                                        foreach (var paramsNode in outputMapModelList.Elements())
                                        {
                                            ModuleMapParam moduleMapParam = XElemenTToMapModuleMapParam(paramsNode);
                                                algorithm.ModuleMapDic[outputMapModelList.Name.ToString()].Add(moduleMapParam);
                                        }
                                    }
                                }
                                ModuleGroup.Algorithms.Add(algorithm);
                                #endregion
                            }
                        }

                        moduleSubGrid.Add(ModuleGroup);
                        #endregion
                    }
                }
                else
                {
                    // In this layout the group itself stands for one algorithm, so it takes the
                    // algorithm's name and key plus the parent module key. Descriptions and
                    // mappings go straight onto the group.
                    var moduleSubAlgList = moduleNode.Elements("algorithm");
                    if (moduleSubAlgList.Count() != 0)
                    {
                        foreach (var moduleSubNode in moduleSubAlgList)
                        {
                            #region 子节点

                            var algorithmName = moduleSubNode.Attribute("name").Value;
                            var algorithmKey = moduleSubNode.Attribute("key").Value;
                            ModuleGroup ModuleGroup = new ModuleGroup();

                            //赋值；
                            ModuleGroup.Name = algorithmName;
                            ModuleGroup.Key = algorithmKey;
                            ModuleGroup.ModuleKey = moduleKey;
                            Dictionary<string, string> dic = new Dictionary<string, string>();
                            var algorithmDescriptions = moduleSubNode.Element("descriptions");
                            if (algorithmDescriptions != null && algorithmDescriptions.HasElements)
                            {
                                foreach (var algorithmDescription in algorithmDescriptions.Elements("description"))
                                {
                                    // As in the grouped layout, a repeated description name
                                    // throws.
                                    dic.Add(algorithmDescription.Attribute("name").Value,algorithmDescription.Attribute("value").Value);
                                }

                            }
                            ModuleGroup.DescriptionDic = dic;
                            //算法模块参数获取
                            var algorithmMapList = moduleSubNode.Element("map-list");
                            if (algorithmMapList!=null && algorithmMapList.HasElements)
                            {
                                foreach (var outputMapModelList in algorithmMapList.Elements())
                                {
                                    //indext：从模块输出到algorithmB转换参数；
                                    ModuleGroup.ModuleMapDic.Add(outputMapModelList.Name.ToString(), new ObservableCollection<ModuleMapParam>());
                                    foreach (var paramsNode in outputMapModelList.Elements())
                                    {
                                        ModuleMapParam moduleMapParam = XElemenTToMapModuleMapParam(paramsNode);
                                            // Every child of the mapping element is parsed as a
                                            // parameter, whatever its name, so each one needs all
                                            // five attributes.
                                            ModuleGroup.ModuleMapDic[outputMapModelList.Name.ToString()].Add(moduleMapParam);
                                    }
                                }
                            }

                            moduleSubGrid.Add(ModuleGroup);
                            #endregion
                        }
                    }


                   
                }
            }

            // The order of modules and groups follows the document order of the XML.
            return moduleDataGrid;
        }

       

        #endregion

        /// <summary>
        /// 从环境中获取参数
        /// </summary>
        /// <param name="workflowId"></param>
        /// <returns></returns>
        private XmlRpcStruct FetchParams(string workflowId)
        {
            // The workflow is selected by the URL path, not by an argument, so the Url must point
            // at this workflow before FetchParams is called.
            _moduleProxy.Url = $"http://127.0.0.1:{Common.EbtPort}/env/{workflowId}";
            return _moduleProxy.FetchParams();
        }

        /// <summary>
        /// json文件，小组件需要将数据转换为masjson数据，保存脚本output中
        /// </summary>
        /// <param name="projPath"></param>
        /// <param name="workflowId"></param>
        /// <returns></returns>
        private XmlRpcStruct JsonDeserialize(string projPath, string workflowId)
        {
            // This call goes to the environment root and names the workflow through its argument
            // instead of the path.
            _moduleProxy.Url = "http://127.0.0.1:" + Common.EbtPort + "/env";
            return _moduleProxy.JsonDeserialize(projPath, workflowId);
        }

        /// <summary>
        /// 将JSON格式数据转换
        /// </summary>
        /// <param name="projPath"></param>
        /// <param name="workflowPojo"></param>
        /// <returns></returns>
        public bool JsonDeserializeToMasjson(string projPath, DravoLio.Views.Pojo.ProjectExplorer.WorkflowPojo workflowPojo)
        {
            // Returns false without any RPC call if the project file does not exist or no workflow
            // is given.
            if (!File.Exists(projPath) || workflowPojo == null)
            {
                return false;
            }
            //函数rpc调用
            var workflowResult = JsonDeserialize(projPath, workflowPojo.ID);
            if (!XmlRpcHandler.ValidateXmlRpcResult(workflowResult))
            {
                return false;
            }

            // A missing url entry casts to null, which IsNullOrEmpty rejects the same way as an
            // empty string. Either one stops the method before the parameters are fetched.
            if (string.IsNullOrEmpty((string)workflowResult["url"]))
            {
                return false;
            }

            //params值需要从环境中获取，赋值配置文件中的参数值
            workflowResult = FetchParams(workflowPojo.ID);
            if (!XmlRpcHandler.ValidateXmlRpcResult(workflowResult))
            {
                return false;
            }

            // The params entry of the second response has to be a Hashtable for the key edits
            // below.
            Hashtable paramsHashtable = workflowResult["params"] as Hashtable;
            // path_masproj and model_name are dropped so they are not written to the saved file.
            // model_code is added from the workflow's Algorithm only when the environment did not
            // supply one, so a value coming from the environment wins.
            if (paramsHashtable.ContainsKey("path_masproj"))
            {
                paramsHashtable.Remove("path_masproj");
            }

            if (paramsHashtable.ContainsKey("model_name"))
            {
                paramsHashtable.Remove("model_name");
            }

            if (!paramsHashtable.ContainsKey("model_code"))
            {
                paramsHashtable.Add("model_code", workflowPojo.Algorithm);
            }

            var jsonData = new JObject();
            JsonHelper.HashTableToJObject(paramsHashtable, jsonData);
            // The rewrite works on the converted JObject. The top-level object's own fields are
            // never changed, only objects nested beneath it.
            ConvertIdToSort(jsonData);

            // For a workflow ID of "w1", the file is first written as "w1.masjson" in the temp
            // directory and then stored in the project as "data/w1.masjson".
            var dravolioJsonName = workflowPojo.ID + ".masjson";

            // The file name is appended directly to Common.AllTempDirectory, so that value must
            // already end with a path separator. The same joined path is used again for SaveFile.
            File.WriteAllText(Common.AllTempDirectory + dravolioJsonName, Newtonsoft.Json.JsonConvert.SerializeObject(jsonData));

            ProjectHelper.GetInstance().SaveFile(projPath, Common.AllTempDirectory + dravolioJsonName, "data/" + dravolioJsonName);
            return true;
        }

        /// <summary>
        /// Rewrites nested objects recursively. An object with a scalar id and no sort loses id and
        /// gains sort holding that id as a one-element string array. For example, {"a":{"id":3}}
        /// becomes {"a":{"sort":["3"]}}. A null argument does nothing.
        /// </summary>
        private void ConvertIdToSort(JObject jObject)
        {
            if (jObject == null)
            {
                return;
            }

            var enumerator = jObject.GetEnumerator();

            while (enumerator.MoveNext())
            {
                // Only object-valued properties are examined. Arrays and scalars are skipped, so
                // objects inside arrays are never rewritten.
                if (enumerator.Current.Value is JObject)
                {
                    var subJObject = (JObject)enumerator.Current.Value;
                    // The id must be a plain value, not an object or array. If sort already exists
                    // the object is left as it is, so an existing sort is never overwritten.
                    if (subJObject.ContainsKey("id") && subJObject["id"] is JValue && !subJObject.ContainsKey("sort"))
                    {
                        var id = subJObject["id"].ToString();
                        subJObject.Remove("id");
                        subJObject["sort"] = new JArray { id };
                    }

                    // The recursion runs after the rewrite, so deeper levels are handled too. The
                    // edits touch the child object, not the parent being enumerated.
                    ConvertIdToSort(subJObject);
                }
            }
        }
    }
}
