/*
 * Loads and maintains the machine-wide configuration and key map as static state. Init must run
 * first: it builds the shipped-default paths and the CommonApplicationData paths, loads ConfigJson
 * (merging in keys the shipped default has that the local copy lacks), queues a copy of the key
 * map, and queues an en-US keyboard registry entry when that language is missing. Get, DeployR and
 * the GetJs accessors then read and edit ConfigJson in memory. Update persists it by queuing echo
 * commands through FileHelper rather than writing the file itself.
 */
using DravoLio.Utilities.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Input;

namespace DravoLio.Models.EnvironmentService
{
    /// <summary>
    /// 全量环境变量
    /// </summary>
    public class SystemEnvironment
    {
        #region 私有字段

        /// <summary>
        /// Shipped defaults sit under the install directory's Startup\Config folder; the local
        /// copies under CommonApplicationData\DravoLio-Studio are the ones read and changed at run
        /// time.
        /// </summary>
        private static string _keymapFilePath;
        private static string _localKeymapFilePath;

        private static string _configFilePath;
        private static string _localConfigFilePath;

        private static string _localConfigFileDirectory;

        /// <summary>
        /// Set by UpdateConfigToken when at least one default key was added to ConfigJson;
        /// InitConfigFile then persists the merged config.
        /// </summary>
        private static bool _hasUpdate;

        /// <summary>
        /// Result of the structure check against the shipped default; on first run it is set true
        /// without a check, since ConfigJson is then the default itself.
        /// </summary>
        private static bool _isConfigRight;
        #endregion
        #region 公共属性
        /// <summary>
        /// 存储json数据
        /// </summary>
        public static JObject ConfigJson { get; set; }
        /// <summary>
        /// 存储keymap数据
        /// </summary>
        public static JObject KeymapJson { get; set; }

        public static bool IsConfigRight
        {
            get { return _isConfigRight; }
        }

        #endregion

        #region 配置

        /// <summary>
        /// 初始化环境变量，启动时加载
        /// </summary>
        public static void Init()
        {
            // Paths are built by plain concatenation onto BaseDirectory, which ends with a
            // separator; all of them must be set before InitConfigFile and InitKeymapFile read
            // them.
            _keymapFilePath = AppDomain.CurrentDomain.BaseDirectory + "Startup\\Config\\KeyMap.json";
            _localKeymapFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\DravoLio-Studio\\SystemKeyMap.json";

            _configFilePath = AppDomain.CurrentDomain.BaseDirectory + "Startup\\Config\\SystemConfig.json";
            _localConfigFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\DravoLio-Studio\\SystemConfig.json";

            _localConfigFileDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\DravoLio-Studio\\";

            // Config is loaded first because Get, DeployR and the accessors all walk ConfigJson.
            InitConfigFile();

            InitKeymapFile();

            InitInputMethod();
        }


        /// <summary>
        /// 检查配置文件参数是不是为空
        /// </summary>
        /// <returns></returns>
        public static bool Get()
        {
            // True means a required path is empty; when a lookup throws, the flag stays false and
            // only the message is logged.
            bool _errorFlage = false;
            // 如果相应的配置参数为空，则提示重新配置

            try
            {
                // A missing final key makes GetJsValue return null, so ToString throws and control
                // lands in the catch below.
                var wfn_path = GetJsValue("external", "nonmen", "wfn", "path").ToString();
                var psn_path = GetJsValue("external", "nonmen", "psn", "path").ToString();
                if (string.IsNullOrEmpty(wfn_path) || string.IsNullOrEmpty(psn_path))
                {
                    _errorFlage = true;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }

            return _errorFlage;
        }

        /// <summary>
        /// 修改内存中参数后本地配置文件也发生变化（根据用户重新设置的数据）
        /// </summary>
        public static void Update()
        {
            FileHelper.ClearEchoList();

            string str = JsonConvert.SerializeObject(ConfigJson, Newtonsoft.Json.Formatting.Indented);

            // Splitting on CRLF relies on the line breaks of the indented output;
            // RemoveEmptyEntries drops any empty pieces.
            var strs = str.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            // Each JSON line becomes one echo command: the first redirects with '>' so the local
            // file starts anew, the rest append with '>>', keeping line order. Example: three
            // lines give one '>' command and then two '>>' commands.
            int i = 0;
            foreach (var v in strs)
            {
                if (i == 0)
                    FileHelper.AddEchoList("echo " + v + " > " + _localConfigFilePath);
                else
                    FileHelper.AddEchoList("echo " + v + " >> " + _localConfigFilePath);

                i++;
            }
        }

        /// <summary>
        /// 查找系统R，及rlib，并自动设置
        /// </summary>
        public static void DeployR()
        {
            // Bundled R assets come from the x64 or x86 subfolder of the install directory, chosen
            // by the operating system's bitness.
            var _rDirctory = AppDomain.CurrentDomain.BaseDirectory;
            if (Environment.Is64BitOperatingSystem)
            {
                _rDirctory += "x64";
            }
            else
            {
                _rDirctory += "x86";
            }
            // Nothing in this method catches errors, so a missing r.path key makes ToString throw
            // to the caller.
            var r_path = GetJsValue("r", "path").ToString();

            #region 部署R程序运行必须程序（R部分程序集存放的dll）

            // Each entry of R_dll is queued for copying into R's bin\x64 or bin\i386 folder only
            // when no file of that name is already there.
            foreach (var path in Directory.GetFileSystemEntries(_rDirctory + "\\R_dll"))
            {
                var temps = path.Split('\\');
                var rdll = temps[temps.Length - 1];
                string r_depen_path;
                if (Environment.Is64BitOperatingSystem)
                {
                    r_depen_path = r_path + "\\bin\\x64\\" + rdll;
                }
                else
                {
                    r_depen_path = r_path + "\\bin\\i386\\" + rdll;
                }
                if (!File.Exists(r_depen_path))
                {
                    FileHelper.AddCopyFile(path, r_depen_path);
                }
            }

            #endregion

            #region 部署Rlib
            var currentRlibPath = GetJsValue("r", "ext_dll").ToString();

            var localRlibPath = _rDirctory + "\\R_lib\\Rlib.dll";
            // 如果路径存在，则不做处理、
            // 或者当rlib 的路径为空是，部署rlib
            if (!string.IsNullOrEmpty(currentRlibPath) && !File.Exists(currentRlibPath) || currentRlibPath == string.Empty)
            {
                var savePath = _localConfigFileDirectory + "Rlib.dll";
                FileHelper.AddCopyFile(localRlibPath, savePath);
                // GetJsProperty is used so the property itself can be reassigned inside
                // ConfigJson.
                GetJsProperty("r", "ext_dll").Value = savePath;
                Update();
            }
            #endregion

            #region 脚本部署
            var currentScriptPath = GetJsValue("r", "ext_script").ToString();

            var localScriptPath = _rDirctory + "\\R_script\\Tools.R";
            // 如果路径存在，则不做处理、
            // 或者脚本的路径为空是，部署脚本
            if (!string.IsNullOrEmpty(currentScriptPath) && !File.Exists(currentScriptPath) || currentScriptPath == string.Empty)
            {
                var containerPath = _localConfigFileDirectory + "Tools.R";
                FileHelper.AddCopyFile(localScriptPath, containerPath);
                GetJsProperty("r", "ext_script").Value = containerPath;
                Update();
            }

            #endregion


        }

        /// <summary>
        /// 初始化配置：配置系统级配置文件至本机(系统级保存至静态类SystemEnvironment)
        /// </summary>
        private static void InitConfigFile()
        {
            // 配置数据初始化
            string path = Path.GetDirectoryName(_localConfigFilePath);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            #region 如果非第一次加载，初始化配置，则做保护性Copy，防止文件+"丢失"
            // First run: the shipped default becomes ConfigJson and Update queues it for writing
            // to the local path.
            if (!File.Exists(_localConfigFilePath))
            {
                ConfigJson = ReadConfigJson(_configFilePath);
                Update();
                _isConfigRight = true;
            }
            else
            {

                ConfigJson = ReadConfigJson(_localConfigFilePath);
                _isConfigRight = true;
                // The second argument is a separate read of the local file, used only to find
                // missing keys; additions go into ConfigJson. The structure check that follows
                // then decides IsConfigRight, and the config is persisted only if the merge added
                // something.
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
        /// Pairs each top-level key of the shipped default with the same key in the local copy,
        /// which is null when absent.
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
        /// Recursive merge step: when jToken2 is null, the default token is added to ConfigObj at
        /// the position named by jToken1.Path, and jToken2 is repointed at the added node so the
        /// descent goes on inside ConfigObj. Example: default r with path and ext_dll against local
        /// r with only path: ext_dll is null locally, its path 'r.ext_dll' splits into r and
        /// ext_dll, ConfigObj['r'] is reached, and ext_dll is added there.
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
                    // Intermediate objects exist in ConfigObj because each parent was visited, and
                    // added if needed, before its children.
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

            // Leaf values have no children and end the recursion; containers are re-parsed to list
            // their property names, and each child is compared with the same name under jToken2.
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
            // The key map is queued for copying only when no local copy exists, so an existing one
            // is kept.
            if (!File.Exists(_localKeymapFilePath))
            {
                FileHelper.AddCopyFile(_keymapFilePath, _localKeymapFilePath);
            }
        }

        #endregion

        #region 载入输入法

        /// <summary>
        /// A missing file or invalid JSON throws to the caller; InitConfigFile does not catch it.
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
        /// 加载英文输入方式到系统
        /// </summary>
        private static void InitInputMethod()
        {
            // inputIndex counts from 1 over the installed languages, so without en-US it ends one
            // past the last and names the next Preload value. Example: two languages, neither
            // en-US, leave it at 3.
            int inputIndex = 1;
            foreach (var item in InputLanguageManager.Current.AvailableInputLanguages)
            {
                if (((CultureInfo)item).Name == "en-US")
                {
                    HasEnUsInputMethod = true;
                    return;
                }
                inputIndex++;
            }
            // The registry change is only queued through FileHelper here.
            FileHelper.AddRegList(@"reg add ""HKEY_CURRENT_USER\Keyboard Layout\Preload"" /v " + inputIndex + " /t REG_SZ /d 00000409 /f");
        }
        #endregion

        #region json

        /// <summary>
        /// 获取节点元素
        /// </summary>
        /// <param name="keyList">上一级数据类型开始，依次向下查找</param>
        /// <returns></returns>
        private static JObject GetJsObject(params string[] keyList)
        {
            // Walks ConfigJson one key per level and returns ConfigJson itself for no keys; a
            // missing key yields null so the next step throws, and a non-object node fails the
            // cast.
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

            // All keys but the last select the parent object. Example: ('r','path') walks to
            // ConfigJson['r'] and returns its path value, or null when absent.
            var attrs = new List<string>();
            for (int i = 0; i < keyList.Length - 1; i++)
            {
                attrs.Add(keyList[i]);
            }
            var key = keyList[keyList.Length - 1];
            // The cast throws when the final node is an object or array instead of a plain value.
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
            // Returns the JProperty, or null when the key is missing, so callers can assign Value
            // and change ConfigJson in place.
            return GetJsObject(attrs.ToArray()).Property(key);
        }


        #endregion

        #region 日志

        static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
        #endregion

        /// <summary>
        /// Set by InitInputMethod once en-US is found among the installed languages.
        /// </summary>
        public static bool HasEnUsInputMethod = false;
    }
}
