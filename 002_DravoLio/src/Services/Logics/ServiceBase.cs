/*
 * Shared helpers for services. The validators check whether a chosen folder contains the expected
 * executable of an external tool, and the version methods read version strings for the bundled ebt
 * component and for the application. The validators do not let exceptions escape: each one logs
 * the exception and reports false.
 */
using System;
using System.IO;
using System.Reflection;
using DravoLio.Utilities.Helpers;
using NLog;

namespace DravoLio.Services.Logics
{
    public class ServiceBase
    {
        #region property

        private static Logger _logger = LogManager.GetCurrentClassLogger();

        #endregion

        /// <summary>
        /// Returns true only when wfn.bat exists in selectedPath. Errors such as illegal path
        /// characters are logged and give false.
        /// </summary>
        public bool ValidateWFNDirectory(string selectedPath)
        {
            bool result = false;

            try
            {
                FileInfo fileInfo = new FileInfo(selectedPath + @"\wfn.bat");
                if (fileInfo.Exists == true)
                {
                    result = true;
                }
            }
            catch (Exception e)
            {
                _logger.Error($"WFN 安装地址校验失败:{e.Message}");
            }

            return result;
        }

        public bool ValidatePsNDirectory(string selectedPath)
        {
            bool result = false;
            try
            {
                FileInfo fileInfo = new FileInfo(selectedPath + @"\perl.exe");
                if (fileInfo.Exists == true)
                {
                    result = true;
                }
            }
            catch (Exception e)
            {
                _logger.Error($"PsN 安装地址校验失败:{e.Message}");
            }

            return result;
        }
        /// <summary>
        /// Follows the same pattern for an R folder, checking for R.exe.
        /// </summary>
        public bool ValidateRDirectory(string selectedPath)
        {
            bool result = false;
            try
            {
                FileInfo fileInfo = new FileInfo(selectedPath + @"\R.exe");
                if (fileInfo.Exists == true)
                {
                    result = true;
                }
            }
            catch (Exception e)
            {
                _logger.Error($"R 安装地址校验失败:{e.Message}");
            }

            return result;
        }

        /// <summary>
        /// Reads ebt\version.ini from the application folder and keeps the text before the first
        /// space, so "2.1.0 release" becomes "2.1.0". A null or empty read is returned unchanged.
        /// </summary>
        public string GetEbtVersion()
        {
            string version = FileHelper.ReadTextFile(AppDomain.CurrentDomain.BaseDirectory + @"ebt\version.ini");
            if (!string.IsNullOrEmpty(version))
            {
                version = version.Split(' ')[0];
            }
            return version;
        }
        public string GetDravoLioVersion()
        {
            // The entry assembly's file version string serves as the tag, while the executing
            // assembly's version supplies the number.
            string tag = System.Diagnostics.FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileVersion;
            string version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            if (tag == "beta")
            {
                string[] splitStrs = version.Split('.');
                version = splitStrs[0] + "." + splitStrs[1] + "." + splitStrs[2];
            }
            return version + " " + tag;
        }
        public string GetRequiredForTheCurrentEbtVersion()
        {
            // Returns the Configuration text of the executing assembly's
            // AssemblyConfigurationAttribute, or an empty string when the attribute is absent.
            object[] attribs = Assembly.GetExecutingAssembly().
            GetCustomAttributes(typeof(AssemblyConfigurationAttribute), false);
            if (attribs.Length == 0)
            {
                return "";
            }
            return ((AssemblyConfigurationAttribute)attribs[0]).Configuration;
        }
    }
}
