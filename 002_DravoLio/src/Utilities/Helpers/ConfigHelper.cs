/*
 * Reads and replaces appSettings entries in the executable's configuration file, and checks that
 * one JSON object keeps the shape of another. The structure check walks the top-level properties
 * of the first object, looks each one up by name in the second and recurses through
 * CheckJProperty, stopping at the first type mismatch.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using DravoLio.Models;
using NLog;
using Newtonsoft.Json.Linq;

namespace DravoLio.Utilities.Helpers
{
    public class ConfigHelper
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 读取系统配置文件
        /// </summary>
        /// <param name="configKey">配置项</param>
        /// <returns></returns>
        public static string GetConfig(string configKey)
        {
            // An absent key gives null from AppSettings. The empty string comes back only when
            // reading the configuration throws.
            string config = "";
            try
            {
                config = ConfigurationManager.AppSettings[configKey];
            }
            catch (ConfigurationErrorsException ex)
            {
                _logger.Error("读取系统配置文件异常", ex.Message);
            }
            return config;
        }

        /// <summary>
        /// 更新配置文件
        /// </summary>
        /// <param name="keyName">键名</param>
        /// <param name="newValue">键值</param>
        public static void WriteOptions(string keyName, string newValue)
        {
            // Remove and then Add leave the key holding only newValue. Save writes the change into
            // the executable's .config file.
            try
            {
                //获取存在的应用程序配置文件。
                Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                //删除原有的标识列。
                configuration.AppSettings.Settings.Remove(keyName);
                //添加新的标识
                configuration.AppSettings.Settings.Add(keyName, newValue);
                //保存当前配置文件信息。
                configuration.Save();
            }
            catch (ConfigurationErrorsException ex)
            {
                _logger.Error("更新系统配置文件异常", ex.Message);
            }
        }

        /// <summary>
        /// 检查Json的结构
        /// </summary>
        /// <param name="configJson"></param>
        /// <param name="localConfigJson"></param>
        /// <returns></returns>
        public static bool CheckConfigStructure(JObject configJson, JObject localConfigJson) {
            // Checks one way only. A key missing from localConfigJson passes, and keys found only
            // in localConfigJson are never looked at.
            var jProperties = configJson.GetEnumerator();
            while (jProperties.MoveNext()) {
                if(!CheckJProperty(jProperties.Current.Value, localConfigJson[jProperties.Current.Key])) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Two tokens match when either one is null or both have the same JTokenType. Properties
        /// and objects are then compared child by child, while arrays and scalars are judged by
        /// type alone. Example: {"a":{"b":1}} against {"a":{"b":"x"}} reaches b, compares Integer
        /// with String and returns false.
        /// </summary>
        private static bool CheckJProperty(JToken token1, JToken token2) {
            if(token1 != null && token2 != null && token1.Type != token2.Type) {
                return false;
            }
            if(token1 != null && token2 != null && token1.Type == JTokenType.Property) {
                // A property prints as "name": value, so wrapping it in braces reparses it as a
                // one-property object whose value can be recursed into.
                JObject tpc1 = JObject.Parse("{" + token1.ToString() + "}");
                JObject tpc2 = JObject.Parse("{" + token2.ToString() + "}");
                foreach(var item in tpc1.Properties()) {
                    if (!CheckJProperty(item.Value, tpc2[item.Name])) {
                        return false;
                    }
                }
            }
            if (token1 != null && token2 != null && token1.Type == JTokenType.Object) {
                foreach (var item in token1.Children()) {
                        var pc1 = JObject.Parse("{" + item.ToString() + "}");
                    foreach(var property in pc1.Properties()) {
                        // Each child is compared with the property of the same name in token2,
                        // which sends the pair through the Property branch above. A name missing
                        // from token2 gives null, which passes.
                        if(!CheckJProperty(item, JObject.Parse(token2.ToString()).Property(property.Name))) {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
    }
}
