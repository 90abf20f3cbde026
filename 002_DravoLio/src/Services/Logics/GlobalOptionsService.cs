/*
 * Supplies the data behind the global options screen: the option categories, theme entries,
 * installed and preset editor fonts, script suffixes and workflow display modes. Each of these is
 * built as a new collection on every call. GetUserConfig copies the current settings from
 * EnvironmentManager.DravolioEnvironment into a string-keyed dictionary, and callers must use
 * exactly the same keys. The two validators accept an install folder only if one expected file
 * exists in it. Apart from the static logger, nothing is shared between calls, and none of the
 * methods reads its context argument.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Text;
using System.IO;
using DravoLio.Managers;
using DravoLio.Utilities.Commons;
using DravoLio.Views.Pojo;
using NLog;
using Translation = NGettext.Wpf.Translation;

namespace DravoLio.Services.Logics
{
    public class GlobalOptionsService : IGlobalOptionsService
    {
        #region property

        private static Logger _logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region constructor

        public GlobalOptionsService()
        {
        }

        #endregion

        #region public interface

        /// <summary>
        /// Builds the category list for the options navigation. The Workflow entry is added only
        /// when Common.ExitModule is true, so the list has three or four items. The WFN and PsN
        /// labels stay literal, while the other labels go through Translation.
        /// </summary>
        public ObservableCollection<Option> InitOptionList(object context)
        {
            ObservableCollection<Option> optionList = new ObservableCollection<Option>();

            #region 初始化选项

            // Icon-font glyphs are passed as one-character strings in ImagePath. CustomTitle
            // carries each category's fixed key.
            const char generalFontChar = '\ue600';
            const char wfnFontChar = '\ue670';
            const char psnFontChar = '\ue675';
            const char workflowIconChar = '\ue13d';
            optionList.Add(CreateOptionItem(Translation._("通用"), generalFontChar.ToString(), "General"));
            optionList.Add(CreateOptionItem("WFN", wfnFontChar.ToString(), "WFN"));
            optionList.Add(CreateOptionItem("PsN", psnFontChar.ToString(), "PsN"));
            if (Common.ExitModule)
            {
                optionList.Add(CreateOptionItem(Translation._("输出"), workflowIconChar.ToString(), "Workflow"));
            }
            #endregion

            return optionList;
        }

        /// <summary>
        /// Each theme is a one-entry dictionary that maps the theme key to its translated label.
        /// The order, Light then Dark, matches the selected_theme_index values 0 and 1 that
        /// GetUserConfig produces.
        /// </summary>
        public ObservableCollection<Dictionary<string, string>> InitThemeDic(object context)
        {
            ObservableCollection<Dictionary<string, string>> themes = new ObservableCollection<Dictionary<string, string>>();
            Dictionary<string, string> light = new Dictionary<string, string>();
            light.Add("Light", Translation._("浅色主题"));
            Dictionary<string, string> dark = new Dictionary<string, string>();
            dark.Add("Dark", Translation._("暗色主题"));

            themes.Add(light);
            themes.Add(dark);
            return themes;
        }
        public ObservableCollection<string> InitEditorFontFamilyList(object context)
        {
            var fontFamilyNames = new ObservableCollection<string>();
            // Lists the families of fonts installed on the machine through System.Drawing, in the
            // order InstalledFontCollection reports them.
            var fontList = new InstalledFontCollection();
            foreach (var fontFamily in fontList.Families)
            {
                fontFamilyNames.Add(fontFamily.Name);
            }
            return fontFamilyNames;
        }
        public ObservableCollection<string> InitEditorFontSizeList(object context)
        {
            // Sizes are offered as strings, so a consumer must parse them before using them as
            // numbers.
            var fontList = new ObservableCollection<string>();
            fontList.Add("6");
            fontList.Add("8");
            fontList.Add("10");
            fontList.Add("12");
            fontList.Add("14");
            fontList.Add("16");
            fontList.Add("18");
            fontList.Add("20");
            fontList.Add("22");
            fontList.Add("24");
            fontList.Add("36");
            fontList.Add("48");
            fontList.Add("60");
            fontList.Add("72");
            return fontList;
        }
        /// <summary>
        /// Only these two suffixes are offered for NONMEM scripts.
        /// </summary>
        public ObservableCollection<string> InitNONMEMScriptSuffixList(object context)
        {
            var result = new ObservableCollection<string>();
            result.Add(".ctl");
            result.Add(".mod");
            return result;
        }
        public Dictionary<string, object> GetUserConfig(object context)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            Dictionary<string, string> themeDic = new Dictionary<string, string>();

            // Any theme other than Dark falls back to the Light entry with index 0.
            if (EnvironmentManager.DravolioEnvironment.CurrrentTheme == Theme.Dark)
            {
                themeDic.Add("Dark", "暗色主题");
                dic.Add("selected_theme_index", "1");
            }
            else
            {
                themeDic.Add("Light", "浅色主题");
                dic.Add("selected_theme_index", "0");
            }
            dic.Add("selected_theme", themeDic);
            // The remaining values are copied as stored, with no conversion, so their types are
            // whatever DravolioEnvironment exposes.
            dic.Add("default_working_directory", EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory);
            dic.Add("auto_open_data_in_ctl", EnvironmentManager.DravolioEnvironment.AutoOpenDataInCtl);
            dic.Add("selected_editor_font_family", EnvironmentManager.DravolioEnvironment.EditorFontFamily);
            dic.Add("selected_editor_font_size", EnvironmentManager.DravolioEnvironment.EditorFontSize);
            dic.Add("selected_wfn_script_suffix", EnvironmentManager.DravolioEnvironment.WfnScriptSuffix);
            dic.Add("wfn_enabled", EnvironmentManager.DravolioEnvironment.WfnEnabled);
            dic.Add("workflow_display_mode", EnvironmentManager.DravolioEnvironment.WorkflowDisplayMode);

            return dic;
        }

        /// <summary>
        /// Here context is optional, unlike in the other Init methods, and it is not read.
        /// </summary>
        public ObservableCollection<string> InitWorkflowDisplayModeList(object context = null)
        {
            var list = new ObservableCollection<string>();

            list.Add("html");
            list.Add("xlsx");

            return list;
        }

        #endregion

        #region operation

        /// <summary>
        /// Maps the arguments onto Option: name becomes the display Name, iconString becomes the
        /// glyph in ImagePath, and customTitle becomes the fixed key.
        /// </summary>
        private Option CreateOptionItem(string name, string iconString, string customTitle)
        {
            return new Option {CustomTitle = customTitle, Name = name, ImagePath = iconString};
        }

        /// <summary>
        /// Returns true only when wfn.bat exists directly inside selectedPath; a missing folder
        /// gives false. An ArgumentException from FileInfo, for example one caused by illegal path
        /// characters, propagates to the caller, whereas the ServiceBase version logs it and
        /// returns false.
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
            catch (ArgumentException e)
            {
                throw e;
            }

            return result;
        }
        /// <summary>
        /// Performs the same check as ValidateWFNDirectory, but looks for perl.exe.
        /// </summary>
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
            catch (ArgumentException e)
            {
                throw e;
            }

            return result;
        }

        #endregion
    }
}
