/*
 * Single shared holder of user settings: language, theme, PsN and WFN tool locations, working
 * directory, editor font and display options. The properties are plain settable values with no
 * validation or change notification.
 */
using DravoLio.Managers;
using System.Collections.Generic;

namespace DravoLio.Models.EnvironmentService
{
    public class DravoLioEnvironment
    {
        private static DravoLioEnvironment _singleton;

        public string CurrrentLanguage { get; set; }
        public Dictionary<string,string> CurrrentThemeDictionary { get; set; }
        public Theme CurrrentTheme { get; set; }
        public bool PsnEnabled { get; set; }
        public string PsnDirectory { get; set; }
        public bool WfnEnabled { get; set; }
        public string WfnDirectory { get; set; }
        public string WfnScriptSuffix { get; set; }
        public string DefaultWorkingDirectory { get; set; }
        public bool AutoOpenDataInCtl { get; set; }
        public bool ShowHiddenFiles { get; set; }
        public string WorkflowDisplayMode { get; set; }
        public string EditorFontFamily { get; set; }
        public string EditorFontSize { get; set; }
        public string SkipVersion { get; set; }

        /// <summary>
        /// Runs once before first access, so GetInstance always returns the same object.
        /// </summary>
        static DravoLioEnvironment()
        {
            _singleton = new DravoLioEnvironment();
        }

        public static DravoLioEnvironment GetInstance()
        {
            return _singleton;
        }
    }
}
