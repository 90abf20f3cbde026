/*
 * Loads and keeps the per-user configuration and key map as static state, in the user's
 * application data folder. Init sets the paths, copies the shipped default config on first run or
 * merges missing default keys into the existing copy, copies the key map if absent, and makes sure
 * a psn-docs folder exists. Get pushes the working directory and psn install path from ConfigJson
 * into EnvironmentManager and Common. Update writes ConfigJson straight back to the local file.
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
    /// <summary>
    /// 全量环境变量
    /// </summary>
    public class UserEnvironment
    {
        #region 私有字段

        private static string _keymapFilePath;
        private static string _localKeymapFilePath;

        private static string _configFilePath;
        private static string _localConfigFilePath;

        /// <summary>
        /// Set when the merge added a default key to ConfigJson; InitConfigFile then rewrites the
        /// local file.
        /// </summary>
        private static bool _hasUpdate;

        /// <summary>
        /// Result of the structure check; set true without a check on first run, when the local
        /// file is a plain copy of the default.
        /// </summary>
        private static bool _isConfigRight;
        #endregion

        public static JObject ConfigJson { get; set; }

        public static JObject KeymapJson { get; set; }

        public static bool IsConfigRight
        {
            get { return _isConfigRight; }
        }

        /// <summary>
        /// Per-user psn-docs folder path, ending with a backslash, set and created by Init.
        /// </summary>
        public static string UserPsNDirectory { get; set; }
        #region 配置

        /// <summary>
        /// 初始化环境变量，启动时加载
        /// </summary>
        public static void Init()
        {
            // These paths must be set before InitConfigFile and InitKeymapFile read them.
            _keymapFilePath = AppDomain.CurrentDomain.BaseDirectory + "Startup\\Config\\KeyMap.json";
            _localKeymapFilePath = EnvironmentConstants.USER_APP_DATA_DIC + "\\DravoLio-Studio\\UserKeyMap.json";

            _configFilePath = AppDomain.CurrentDomain.BaseDirectory + "Startup\\Config\\UserConfig.json";
            _localConfigFilePath = EnvironmentConstants.USER_APP_DATA_DIC + "\\DravoLio-Studio\\UserConfig.json";

            InitConfigFile();

            InitKeymapFile();

            UserPsNDirectory = EnvironmentConstants.USER_APP_DATA_DIC + "\\DravoLio-Studio\\psn-docs\\";
            if (!Directory.Exists(UserPsNDirectory))
            {
                Directory.CreateDirectory(UserPsNDirectory);
            }

        }

        /// <summary>
        /// 修改内存中参数后本地配置文件也发生变化（根据用户重新设置的数据）
        /// </summary>
        public static void Update()
        {
            // The indented JSON replaces the whole local file in one write, unlike the queued echo
            // commands used for the machine-wide config.
            string str = JsonConvert.SerializeObject(ConfigJson, Newtonsoft.Json.Formatting.Indented);
            File.WriteAllText(_localConfigFilePath, str);
        }


        /// <summary>
        /// Returns true when the psn install path is empty, after setting
        /// Common.PsnInstallDirectory to null. Any exception is swallowed and the flag keeps the
        /// value it had when the throw happened.
        /// </summary>
        public static bool Get()
        {
            var flager = false;
            try
            {
                if (ConfigJson != null)
                {
                    // 默认工作空间
                    var workDirectory = GetJsProperty("file_system", "default_working_directory").Value.ToString();
                    // An empty default_working_directory falls back to the user's Personal folder.
                    if (string.IsNullOrEmpty(workDirectory))
                    {
                        EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    }
                    else
                    {
                        EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory = workDirectory;
                    }
                    // psn安装路径
                    var psn_install_path = GetJsValue("external", "nonmen", "psn", "path").ToString();
                    if (string.IsNullOrEmpty(psn_install_path))
                    {
                        Common.PsnInstallDirectory = null;
                        flager = true;
                    }
                    else
                    {
                        Common.PsnInstallDirectory = psn_install_path;
                    }
                    // wfn是否可用
                    Convert.ToBoolean(GetJsProperty("external", "nonmen", "wfn", "enable").Value);
                }
                else
                {
                    // 默认工作空间
                    var workDirectory = SystemEnvironment.GetJsProperty("file_system", "default_working_directory").Value.ToString();
                    // Without a user ConfigJson the working directory is taken from the
                    // machine-wide config instead, with the same Personal-folder fallback.
                    if (string.IsNullOrEmpty(workDirectory))
                    {
                        EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    }
                    else
                    {
                        EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory = workDirectory;
                    }
                    // psn安装路径
                    var psn_install_path = GetJsValue("external", "nonmen", "psn", "path").ToString();
                    if (string.IsNullOrEmpty(psn_install_path))
                    {
                        Common.PsnInstallDirectory = null;
                        flager = true;
                    }
                    else
                    {
                        Common.PsnInstallDirectory = psn_install_path;
                    }
                }
            }
            catch (Exception)
            {

            }

            return flager;
        }



        /// <summary>
        /// 配置用户配置文件
        /// </summary>
        private static void InitConfigFile()
        {
            // 运行配置数据初始化

            string path = Path.GetDirectoryName(_localConfigFilePath);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            #region 如果相应的文件或目录不存在，先复制至本地路径
            // First run copies the shipped default file as is and loads the copy; File.Copy throws
            // if the default file is missing.
            if (!File.Exists(_localConfigFilePath))
            {
                File.Copy(_configFilePath, _localConfigFilePath);
                _isConfigRight = true;
                ConfigJson = ReadConfigJson(_localConfigFilePath);
            }
            else
            {
                ConfigJson = ReadConfigJson(_localConfigFilePath);
                _isConfigRight = true;
                // The second read is a separate copy of the local file used only to find missing
                // keys; additions land in ConfigJson, which is written back only when the merge
                // added something.
                UpdateConfig(ReadConfigJson(_configFilePath), ReadConfigJson(_localConfigFilePath), ConfigJson);
                _isConfigRight = ConfigHelper.CheckConfigStructure(ReadConfigJson(_configFilePath), ConfigJson);
                if (_hasUpdate)
                {
                    Update();
                }
            }
            #endregion
        }

        #region 私有方法
        /// <summary>
        /// Pairs each top-level default key with the same key in the local copy, which is null when
        /// absent, and hands both to the recursive step.
        /// </summary>
        private static void UpdateConfig(JObject jObject1, JObject jObject2, JObject ConfigObj)
        {
            List<string> names = new List<string>();
            foreach (var jpro in jObject1.Properties())
            {
                names.Add(jpro.Name);
            }
            int count = names.Count;
            // 遍历jObject1，检查jObject2是否有同样的key值，如果没有，则在jObject2中添加对应的key-value
            for (int i = 0; i < count; i++)
            {
                UpdateConfigToken(jObject1[names[i]], jObject2[names[i]], ConfigObj);
            }

        }

        /// <summary>
        /// When jToken2 is null the default token is added to ConfigObj at jToken1.Path and jToken2
        /// is repointed at the added node. Example: with file_system missing locally, the path
        /// 'file_system' has one segment, so the whole object is added at the root and its children
        /// are then found inside it.
        /// </summary>
        private static void UpdateConfigToken(JToken jToken1, JToken jToken2, JObject ConfigObj)
        {
            if (jToken2 == null)
            {
                var names = jToken1.Path.Split('.');
                // 根节点添加
                JObject jObject = new JObject();
                if (names.Length == 1)
                {

                    jObject = ConfigObj;
                    jObject.Add(names[0], jToken1);

                }
                else
                {
                    //非根节点添加
                    jObject = ConfigObj[names[0]] as JObject;
                    // Parents already exist in ConfigObj because they are visited, and added if
                    // needed, before their children.
                    for (int i = 1; i < names.Length - 1; i++)
                    {
                        jObject = jObject[names[i]] as JObject;

                    }

                    jObject.Add(names[names.Length - 1], jToken1);
                }


                jToken2 = jObject[names[names.Length - 1]];
                // 更新状态
                _hasUpdate = true;
            }

            // Leaf values end the recursion; containers are re-parsed to list property names and
            // each child is compared with the same name under jToken2.
            if (jToken1.HasValues)
            {
                List<string> names = new List<string>();
                foreach (var jpro in JObject.Parse(jToken1.ToString()).Properties())
                {
                    names.Add(jpro.Name);
                }
                int count = names.Count;
                for (int i = 0; i < count; i++)
                {
                    UpdateConfigToken(jToken1[names[i]], jToken2[names[i]], ConfigObj);
                }
            }
            else { return; }
        }
        #endregion

        #endregion

        #region KeyMap

        /// <summary>
        /// 初始化快捷键文件 
        /// </summary>
        private static void InitKeymapFile()
        {
            string path = Path.GetDirectoryName(_localKeymapFilePath);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // The key map is copied only when absent, so an existing user copy is kept.
            if (!File.Exists(_localKeymapFilePath))
            {
                File.Copy(_keymapFilePath, _localKeymapFilePath);
            }
        }

        #endregion

        /// <summary>
        /// A missing file or invalid JSON throws to the caller.
        /// </summary>
        private static JObject ReadConfigJson(string path)
        {
            JObject jObject = null;

            using (StreamReader file = new StreamReader(path))
            {
                jObject = JObject.Parse(file.ReadToEnd());
            }

            return jObject;

        }

        /// <summary>
        /// Same folder that Get uses as the fallback working directory.
        /// </summary>
        public static String GetUserDocumentsDirectory()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }

        #region json

        /// <summary>
        /// 获取节点元素
        /// </summary>
        /// <param name="keyList">上一级数据类型开始，依次向下查找</param>
        /// <returns></returns>
        private static JObject GetJsObject(params string[] keyList)
        {
            // Walks ConfigJson one key per level and returns ConfigJson for no keys; a missing key
            // yields null so the next step throws, and a non-object node fails the cast.
            JObject jObject = ConfigJson;

            if (keyList != null)
            {
                for (var i = 0; i < keyList.Length; i++)
                {
                    jObject = (JObject)jObject[keyList[i]];
                }
            }

            return jObject;
        }

        /// <summary>
        /// 获取Value
        /// </summary>
        /// <param name="keyList"></param>
        /// <returns></returns>
        public static JValue GetJsValue(params string[] keyList)
        {
            if (keyList.Length == 0)
            {
                return null;
            }

            // All keys but the last select the parent object. Example:
            // ('external','nonmen','psn','path') walks three levels and returns path, or null when
            // absent.
            var attrs = new List<string>();
            for (int i = 0; i < keyList.Length - 1; i++)
            {
                attrs.Add(keyList[i]);
            }
            var key = keyList[keyList.Length - 1];
            return (JValue)GetJsObject(attrs.ToArray())[key];
        }

        /// <summary>
        /// 获取Property
        /// </summary>
        /// <param name="keyList"></param>
        /// <returns></returns>
        public static JProperty GetJsProperty(params string[] keyList)
        {
            if (keyList.Length == 0)
            {
                return null;
            }

            var attrs = new List<string>();
            for (int i = 0; i < keyList.Length - 1; i++)
            {
                attrs.Add(keyList[i]);
            }
            var key = keyList[keyList.Length - 1];
            // Returns the JProperty, or null when the key is missing, so callers can read or
            // assign its Value.
            return GetJsObject(attrs.ToArray()).Property(key);
        }


        #endregion
    }
}
