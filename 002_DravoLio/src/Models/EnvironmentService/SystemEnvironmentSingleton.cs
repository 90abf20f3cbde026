using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;

namespace DravoLio.Models.EnvironmentService
{
    /// <summary>
    /// The machine-wide settings under %ProgramData%\DravoLio-Studio. That folder may need
    /// elevation, so the file is not written here: the lines that write it are collected for the
    /// batch file that EnvironmentManager.ExecuteScriptFile runs elevated.
    /// </summary>
    public class SystemEnvironmentSingleton
    {
        private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
        private static SystemEnvironmentSingleton _singleton = null;

        private static JObject ConfigJson { get; set; }

        private static string _localConfigFileDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\DravoLio-Studio\\";
        private static string _localConfigFilePath = _localConfigFileDirectory + "SystemConfig.json";
        private static string _configFilePath = AppDomain.CurrentDomain.BaseDirectory + "Startup\\Config\\SystemConfig.json";
        private bool _configHasUpdate = false;
        private List<string> _batLineList = new List<string>();

        static SystemEnvironmentSingleton()
        {
            _singleton = new SystemEnvironmentSingleton();
        }

        public static SystemEnvironmentSingleton GetInstance()
        {
            return _singleton;
        }

        /// <summary>
        ///   外界获取本地配置文件地址
        /// </summary>
        public static string GetLocalConfigFilePath
        {
            get
            {
                return _localConfigFilePath;
            }
        }

        /// <summary>
        /// Reads the machine-wide settings; keys that only the shipped defaults have are added.
        /// Without a local file the defaults are taken whole.
        /// </summary>
        public void InitGlobalAccessPoint()
        {
            try
            {
                JObject defaults = JObject.Parse(File.ReadAllText(_configFilePath));
                if (!File.Exists(_localConfigFilePath))
                {
                    ConfigJson = defaults;
                    return;
                }
                JObject local = JObject.Parse(File.ReadAllText(_localConfigFilePath));
                ConfigJson = (JObject)defaults.DeepClone();
                ConfigJson.Merge(local);
                _configHasUpdate = !JToken.DeepEquals(ConfigJson, local);
            }
            catch (Exception e)
            {
                _logger.Error(e.Message);
            }
        }

        /// <summary>
        /// Queues the rewrite of the local file when defaults were merged into it.
        /// </summary>
        public void Update()
        {
            _batLineList.Clear();
            if (_configHasUpdate)
            {
                AddWriteConfigLines();
            }
        }

        /// <summary>
        /// Queues the first write of the local file when it does not exist yet.
        /// </summary>
        public void InitConfigFile()
        {
            if (!File.Exists(_localConfigFilePath) && ConfigJson != null)
            {
                AddWriteConfigLines();
            }
        }

        public List<string> GetBatLineList()
        {
            return _batLineList;
        }

        /// <summary>
        /// One echo line per line of the indented JSON: the first truncates the file, the rest
        /// append.
        /// </summary>
        private void AddWriteConfigLines()
        {
            _batLineList.Add("if not exist \"" + _localConfigFileDirectory + "\" mkdir \"" + _localConfigFileDirectory + "\"");
            string[] lines = JsonConvert.SerializeObject(ConfigJson, Formatting.Indented).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < lines.Length; i++)
            {
                _batLineList.Add("echo " + lines[i] + (i == 0 ? " > \"" : " >> \"") + _localConfigFilePath + "\"");
            }
        }
    }
}
