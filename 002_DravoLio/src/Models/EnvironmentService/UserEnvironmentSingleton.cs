/*
 * Loads the application's JSON settings from a per-user file and fills in any keys missing there
 * from the default file shipped under the application's base directory. It then copies the
 * resulting values into the shared DravoLioEnvironment instance. InitGlobalAccessPoint has to run
 * first, because it populates the static ConfigJson tree that every later lookup walks. Update and
 * UpdateGlobalApply write environment values back into that same tree and serialize it to the
 * local file. The _configHasUpdate flag, set only while defaults are being merged in, decides
 * whether Update rewrites that file.
 */
using DravoLio.Managers;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;

namespace DravoLio.Models.EnvironmentService
{
    public class UserEnvironmentSingleton
    {
        private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Created once by the static constructor; GetInstance hands out this same object on every
		/// call.
		/// </summary>
		private static UserEnvironmentSingleton _singleton = null;

        /// <summary>
        /// Holds the merged settings tree; GetJsObject, and through it GetJsValue and
        /// GetJsProperty, walk this object, so it must be assigned before any of them run.
        /// </summary>
        public static JObject ConfigJson { get; set; }
        public static JObject KeymapJson { get; set; }

        private static string _localConfigFileDirectory = EnvironmentConstants.USER_APP_DATA_DIC + "\\DravoLio-Studio\\";
        /// <summary>
        /// Per-user files that are read and rewritten; the base-directory paths below are the
        /// shipped defaults, which this class only reads from or copies.
        /// </summary>
        private static string _localConfigFilePath = EnvironmentConstants.USER_APP_DATA_DIC + "\\DravoLio-Studio\\dravolio-config.json";
        private static string _localKeymapFilePath = EnvironmentConstants.USER_APP_DATA_DIC + "\\DravoLio-Studio\\keymap.json";
        private static string _keymapFilePath = AppDomain.CurrentDomain.BaseDirectory + "Startup\\Config\\KeyMap.json";
        private static string _configFilePath = AppDomain.CurrentDomain.BaseDirectory + "Startup\\Config\\DravoLioConfig.json";
        /// <summary>
        /// Becomes true when the merge had to add any default key to ConfigJson; Update rewrites
        /// the local config only in that case, and nothing in this class resets it.
        /// </summary>
        private static bool _configHasUpdate = false;

        static UserEnvironmentSingleton()
        {
            _singleton = new UserEnvironmentSingleton();
        }

        public static UserEnvironmentSingleton GetInstance()
        {
            return _singleton;
        }

        

        public void InitGlobalAccessPoint()
        {
            try
            {
                var environment = DravoLioEnvironment.GetInstance();

                // ConfigJson and the second argument are two separate parses of the same local
                // file, so missing keys are detected on an untouched copy and added into
                // ConfigJson. If the file is absent or unparsable, both are empty objects and
                // every top-level default gets copied in.
                ConfigJson = ReadConfigJson(_localConfigFilePath);
                UpdateConfig(ReadConfigJson(_configFilePath), ReadConfigJson(_localConfigFilePath), ConfigJson);

                // Any stored theme other than exactly "Dark" falls back to Light. A missing key
                // makes ToString or one of the bool casts below throw; the catch only logs the
                // message, so fields after the failing line keep their previous values.
                if (GetJsValue("view", "theme").ToString().Equals(Managers.Theme.Dark.ToString()))
                {
                    environment.CurrrentTheme = Managers.Theme.Dark;
                    environment.CurrrentThemeDictionary = new Dictionary<string, string>();
                    environment.CurrrentThemeDictionary.Add("Dark", "暗色主题");
                }
                else
                {
                    environment.CurrrentTheme = Managers.Theme.Light;
                    environment.CurrrentThemeDictionary = new Dictionary<string, string>();
                    environment.CurrrentThemeDictionary.Add("Light", "浅色主题");
                }
                environment.CurrrentLanguage = GetJsValue("view", "language").ToString();
                environment.WfnScriptSuffix = GetJsValue("external", "nonmen", "wfn", "script_suffix").ToString();
                environment.WfnDirectory = GetJsValue("external", "nonmen", "wfn", "path").ToString();
                environment.WfnEnabled = (bool)GetJsValue("external", "nonmen", "wfn", "enable");
                environment.PsnDirectory = GetJsValue("external", "nonmen", "psn", "path").ToString();
                environment.PsnEnabled = (bool)GetJsValue("external", "nonmen", "psn", "enable");
                environment.AutoOpenDataInCtl = (bool)GetJsValue("external", "nonmen", "auto_open_data_in_ctl");
                environment.ShowHiddenFiles = (bool)GetJsValue("view", "file_system", "show_hidden_files");
                environment.EditorFontFamily = GetJsValue("view", "editor", "font_family").ToString();
                environment.EditorFontSize = GetJsValue("view", "editor", "font_size").ToString();
                environment.SkipVersion = GetJsValue("version", "skip").ToString();
                environment.WorkflowDisplayMode = GetJsValue("output", "display_mode").ToString();

                // Project mode uses the project's own directory; every other mode asks
                // EnvironmentManager for the default one.
                if (EnvironmentManager.CurrentEnvironmentMode == Managers.EnvironmentMode.Project)
                {
                    environment.DefaultWorkingDirectory = EnvironmentManager.ProjectWorkingDirectory;
                }
                else
                {
                    environment.DefaultWorkingDirectory = EnvironmentManager.GetDefaultWorkingDirecotry();
                }
            }
            catch(Exception e)
            {
                _logger.Error(e.Message);
            }

        }

        /// <summary>
        ///   如果配置在启动时补全过默认值，则将当前设置写回本地配置文件;
        ///   本地没有快捷键配置文件时，复制默认的快捷键配置文件。
        /// </summary>
        public void Update()
        {           
			// True only when the merge added defaults, so an unchanged local config is not
			// rewritten here, while the keymap check further down runs either way.
			if (_configHasUpdate)
			{
				var environment = DravoLioEnvironment.GetInstance();

				if (environment.CurrrentTheme == Managers.Theme.Dark)
				{
					GetJsValue("view", "theme").Value = Managers.Theme.Dark.ToString();
				}
				else
				{
					GetJsValue("view", "theme").Value = Managers.Theme.Light.ToString();
				}

				if (!string.IsNullOrEmpty(environment.CurrrentLanguage))
				{
					// Only "en-US" is stored as is; any other non-empty language is saved as
					// "zh-CN", and an empty one leaves the stored value alone.
					if(environment.CurrrentLanguage.Equals("en-US"))
					{
						GetJsValue("view", "language").Value = environment.CurrrentLanguage;
					}
					else
					{
						GetJsValue("view", "language").Value = "zh-CN";
					}
				}

				if (environment.WfnEnabled)
				{
					// Enable flags are written through the JProperty, so the whole value token is
					// replaced rather than changed in place.
					GetJsProperty("external", "nonmen", "wfn", "enable").Value = environment.WfnEnabled;
				}
				else
				{
					GetJsProperty("external", "nonmen", "wfn", "enable").Value = false;
				}


				// Empty directories are skipped, keeping whatever path the file already held.
				if (!string.IsNullOrEmpty(environment.WfnDirectory))
				{
					GetJsValue("external", "nonmen", "wfn", "path").Value = environment.WfnDirectory;
				}

				if (!string.IsNullOrEmpty(environment.PsnDirectory))
				{
					GetJsValue("external", "nonmen", "psn", "path").Value = environment.PsnDirectory;
				}

				if (environment.PsnEnabled)
				{
					GetJsProperty("external", "nonmen", "psn", "enable").Value = environment.PsnEnabled;
				}
				else
				{
					GetJsProperty("external", "nonmen", "psn", "enable").Value = false;
				}

				string jsonString = JsonConvert.SerializeObject(ConfigJson, Formatting.Indented);
				File.WriteAllText(_localConfigFilePath, jsonString);
			}

            // The keymap is copied from the shipped default only when no per-user copy exists, so
            // an existing user keymap is not overwritten here.
            if(!FileHelper.FileExists(_localKeymapFilePath))
            {
                FileHelper.Copy(_keymapFilePath, _localKeymapFilePath);
            }




        }

        /// <summary>
        ///     用于全局设置中修改properties后点击apply后，更新全局环境信息，并
        /// 将设置的结果更新到配置文件中
        /// </summary>
        public void UpdateGlobalApply()
        {
            // Unlike Update, this writes every mapped setting unconditionally, including empty
            // strings, and saves regardless of _configHasUpdate. Any failure, such as a missing
            // key, is logged and the file is left unwritten.
            try
            {
                var environment = DravoLioEnvironment.GetInstance();
                
                GetJsValue("view", "theme").Value = environment.CurrrentTheme.ToString();
                
                GetJsValue("view", "language").Value = environment.CurrrentLanguage;
                
                GetJsProperty("external", "nonmen", "psn", "enable").Value = environment.PsnEnabled;
                
                GetJsValue("external", "nonmen", "psn", "path").Value = environment.PsnDirectory;
                
                GetJsProperty("external", "nonmen", "wfn", "enable").Value = environment.WfnEnabled;
                
                GetJsValue("external", "nonmen", "wfn", "path").Value = environment.WfnDirectory;
                
                GetJsValue("external", "nonmen", "wfn", "script_suffix").Value = environment.WfnScriptSuffix;
                
                GetJsValue("external", "nonmen", "auto_open_data_in_ctl").Value = environment.AutoOpenDataInCtl;
                
                GetJsValue("view", "file_system", "show_hidden_files").Value = environment.ShowHiddenFiles;
                
                GetJsValue("view", "editor", "font_family").Value = environment.EditorFontFamily;
                
                GetJsValue("view", "editor", "font_size").Value = environment.EditorFontSize;
                
                GetJsValue("version", "skip").Value = environment.SkipVersion;
                
                GetJsValue("output", "display_mode").Value = environment.WorkflowDisplayMode;
                

                string jsonString = JsonConvert.SerializeObject(ConfigJson, Formatting.Indented);
                File.WriteAllText(_localConfigFilePath, jsonString);
            }
            catch (Exception e)
            {
                _logger.Error(e.Message);
            }


        }

        /// <summary>
        ///   外界获取本地配置文件地址
        /// </summary>
        public static string GetLocalConfigFilePath
        {
            get
            {
                return UserEnvironmentSingleton._localConfigFilePath;
            }
        }







        #region 私有方法

        /// <summary>
        /// Serializes the current ConfigJson, indented, over the given path, replacing whatever the
        /// file contained.
        /// </summary>
        private void Update(string localConfigPath)
        {
            string jsonString = JsonConvert.SerializeObject(ConfigJson, Formatting.Indented);

            File.WriteAllText(localConfigPath, jsonString);

        }

        /// <summary>
        ///     读取配置文件，并返回JObject.
        /// </summary>
        /// <param name="path">
        ///     json文件的路径
        /// </param>
        private JObject ReadConfigJson(string path)
        {
            JObject jObject = null;

            // 如果读取json文件时碰到异常，说明本地文件为空或者损坏，则返回空的JObject
            try
            {
                using (StreamReader streamReader = new StreamReader(path))
                {
                    // JObject.Parse also fails when the file's root is an array or a plain value,
                    // which likewise ends in the empty object below.
                    jObject = JObject.Parse(streamReader.ReadToEnd());
                }

            }
            catch
            {
                jObject = new JObject();
            }

            // 此处确保如果jObject为null时，不会出现null pointer exception
            return jObject;


        }


        /// <summary>
        ///     遍历默认config，如果本地config中没有对应的jToken时，
        /// 将默认config中的值添加进ConfigObj中。这相当于是读取时，如果
        /// 本地config中没有对应的值，则添加config默认值
        /// </summary>
        private void UpdateConfig(JObject jObject1, JObject jObject2, JObject ConfigObj)
        {
            // Names are collected from the defaults first and then looked up by index; jObject2
            // may lack any of them, in which case null is passed on and that whole default subtree
            // is added.
            List<string> _names = new List<string>();
            foreach (var token in jObject1.Properties())
            {
                _names.Add(token.Name);
            }

            for (int i = 0, count = _names.Count; i < count; i++)
            {
                UpdateConfigToken(jObject1[_names[i]], jObject2[_names[i]], ConfigObj);
            }
        }

        /// <summary>
        /// Recursively compares a default token with its local counterpart and adds whatever is
        /// missing to ConfigObj, located by the default token's Path. Example: if the local file
        /// has view.editor but no font_size, the walk reaches font_size with jToken2 null, splits
        /// "view.editor.font_size" into three nodes, descends ConfigObj to view and then editor,
        /// and adds font_size there.
        /// </summary>
        private void UpdateConfigToken(JToken jToken1, JToken jToken2, JObject ConfigObj)
        {
            // 如果jToken2为空，则根据jToken1的path属性，往config中添加
            if (jToken2 == null)
            {
                // Path is relative to the default root, so every level must be a plain property
                // name without dots. The parent objects already exist in ConfigObj, because
                // parents are handled before their children.
                string[] nodes = jToken1.Path.Split('.');

                JObject tempObj;
                if (nodes.Length == 1)
                {
                    tempObj = ConfigObj;
                    tempObj.Add(nodes[0], jToken1);
                }
                else
                {
                    tempObj = (JObject)ConfigObj[nodes[0]];
                    for (int i = 1; i < nodes.Length - 1; i++)
                    {
                        tempObj = (JObject)(tempObj[nodes[i]]);
                    }
                    tempObj.Add(nodes[nodes.Length - 1], jToken1);
                }

                // Points jToken2 at the subtree just added, so the recursion below finds all of
                // its children present and adds nothing more.
                jToken2 = tempObj[nodes[nodes.Length - 1]];
                _configHasUpdate = true;
            }

            // Only tokens with children recurse; the children's names come from re-parsing the
            // default token's text as an object.
            if (jToken1.HasValues)
            {
                List<string> _names = new List<string>();
                foreach (var token in JObject.Parse(jToken1.ToString()).Properties())
                {
                    _names.Add(token.Name);
                }

                for (int i = 0, count = _names.Count; i < count; i++)
                {
                    UpdateConfigToken(jToken1[_names[i]], jToken2[_names[i]], ConfigObj);
                }
            }
        }




        /// <summary>
        /// 此函数获取ConfigJson中的嵌套值
        /// </summary>
        private JValue GetJsValue(params string[] keyList)
        {
            // With no keys there is nothing to look up, so null is returned.
            if (keyList.Length == 0)
            {
                return null;
            }

            List<string> temp = new List<string>();
            for (int i = 0; i < keyList.Length - 1; i++)
            {
                temp.Add(keyList[i]);
            }
            string key = keyList[keyList.Length - 1];

            // All keys but the last select the parent object. Indexing that parent returns null
            // for a missing last key, and the cast throws if the key holds an object or array.
            return (JValue)(GetJsObject(temp.ToArray())[key]);
        }

        /// <summary>
        /// 此函数获取ConfigJson中的嵌套对象
        /// </summary>
        private JObject GetJsObject(params string[] keyList)
        {

            // Starts at the root of ConfigJson, so a null or empty key list returns the root
            // itself. A missing intermediate key makes jsonObject null and the next step throws,
            // and a key holding a non-object fails the cast.
            JObject jsonObject = ConfigJson;
            if (keyList != null)
            {
                for (int i = 0; i < keyList.Length; i++)
                {
                    jsonObject = (JObject)jsonObject[keyList[i]];
                }
            }

            return jsonObject;

        }

        /// <summary>
        /// Mirrors GetJsValue but returns the JProperty, letting callers replace its value token
        /// outright; Property returns null when the last key is missing.
        /// </summary>
        private JProperty GetJsProperty(params string[] keyList)
        {

            if (keyList.Length == 0)
            {
                return null;
            }

            List<string> temp = new List<string>();
            for (int i = 0; i < keyList.Length - 1; i++)
            {
                temp.Add(keyList[i]);
            }
            string key = keyList[keyList.Length - 1];

            return GetJsObject(temp.ToArray()).Property(key);

        }

        #endregion
    }
}
