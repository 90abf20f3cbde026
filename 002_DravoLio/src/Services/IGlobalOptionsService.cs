using DravoLio.Views.Pojo;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DravoLio.Services
{
    /// <summary>
    /// 全局选项Option
    /// </summary>
    public interface IGlobalOptionsService
    {
        /// <summary>
        /// 初始化全局选项列表
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        ObservableCollection<Option> InitOptionList(object context = null);

        /// <summary>
        /// 初始化某个选项下主题列表
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        ObservableCollection<Dictionary<string, string>> InitThemeDic(object context = null);

        /// <summary>
        /// 初始化字体列表
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        ObservableCollection<string> InitEditorFontFamilyList(object context = null);

        /// <summary>
        /// 初始化字体size列表
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        ObservableCollection<string> InitEditorFontSizeList(object context = null);

        /// <summary>
        /// 初始化NONMEM script文件后缀
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        ObservableCollection<string> InitNONMEMScriptSuffixList(object context = null);

        /// <summary>
        /// 用户配置
        /// </summary>
        /// <returns></returns>
        Dictionary<string, object> GetUserConfig(object context = null);

        /// <summary>
        /// 初始化显示工作流的模式
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        ObservableCollection<string> InitWorkflowDisplayModeList(object context = null);

        /// <summary>
        /// 校验WFN路径
        /// </summary>
        /// <param name="selectedPath"></param>
        /// <returns></returns>
        bool ValidateWFNDirectory(string selectedPath);

        /// <summary>
        /// 校验PsN路径
        /// </summary>
        /// <param name="selectedPath"></param>
        /// <returns></returns>
        bool ValidatePsNDirectory(string selectedPath);
    }
}
