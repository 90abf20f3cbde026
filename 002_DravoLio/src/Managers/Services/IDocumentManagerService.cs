using DravoLio.Factorys;
using DravoLio.Factorys.Services;
using DravoLio.ViewModels;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DravoLio.Managers.Services
{
    /// <summary>
    /// 文档菜单操作
    /// </summary>
    public enum DocumenHanders
    {
        /// <summary>
        /// 保存
        /// </summary>
        [Description("保存")]
        Save,
        /// <summary>
        /// 关闭
        /// </summary>
        [Description("关闭")]
        Close,
    };

    /// <summary>
    /// 文档变更路由
    /// </summary>
    public struct DocumentChangedRoute
    {
        /// <summary>
        /// 变更模式
        /// </summary>
        public enum DocChangeMode { Add, Remove };
        /// <summary>
        /// 文档源路由
        /// </summary>
        public DocumentViewModelBase source;
        /// <summary>
        /// 变更模式
        /// </summary>
        public DocChangeMode Mode;
    }

    /// <summary>
    /// 文档变更事件委托
    /// </summary>
    /// <param name="changedRoute">文档变更路由</param>
    public delegate void DocumentChangedDelegate(DocumentChangedRoute changedRoute, Dictionary<string, ObservableCollection<RadPane>> paneDic);

    /// <summary>
    /// 文档状态变更路由
    /// </summary>
    public struct DocumentStateChangedRoute
    {
        /// <summary>
        /// 源文档
        /// </summary>
        public DocumentViewModelBase source;
        /// <summary>
        /// 变更之前状态
        /// </summary>
        public DocumentViewModelBase.DocumentPaneState changedBeforeState;
        /// <summary>
        /// 变更之后状态
        /// </summary>
        public DocumentViewModelBase.DocumentPaneState changedAfterState;
    }

    /// <summary>
    /// 文档状态变更事件委托
    /// </summary>
    /// <param name="stateChangedRoute">文档状态变更路由</param>
    public delegate void DocumentStateChangedDelegate(DocumentStateChangedRoute stateChangedRoute, Dictionary<string, ObservableCollection<RadPane>> paneDic);

    /// <summary>
    /// 文档管理器
    /// </summary>
    public interface IDocumentManagerService
    {
        /// <summary>
        /// 工作区
        /// </summary>
        Dictionary<string, ObservableCollection<RadPane>> WorkAreas { get; }

        /// <summary>
        /// 注册工作区
        /// </summary>
        /// <param name="key">工作区关键字</param>
        /// <param name="panes">工作区关联面板</param>
        /// <returns>工作区</returns>
        bool RegistWorkArea(string key, ObservableCollection<RadPane> panes);

        /// <summary>
        /// 注销工作区
        /// </summary>
        /// <param name="key">工作区关键字</param>
        bool UnregistWorkArea(string key);

        /// <summary>
        /// 打开工作区的当前文档
        /// </summary>
        /// <param name="documentType">文档类型</param>
        /// <param name="targetArea">所在工作区</param>
        /// <param name="filePath">文件路径</param>
        /// <param name="args">额外参数</param>
        /// <returns>工作区文档打开成功与否</returns>
        bool AddDocument(DocumentViewModelBase.DocumentType documentType, string targetArea, string filePath, object[] args);

        /// <summary>
        /// 关闭当前文档
        /// </summary>
        /// <returns>关闭文档成功与否</returns>
        bool CloseDocument(RadPane targetPane);

        /// <summary>
        /// 关闭一个打开阐释文件
        /// </summary>
        /// <param name="absulotePath">打开文档的绝对路径</param>
        /// <returns>关闭文档成功与否</returns>
        bool CloseDocument(string absulotePath);

        /// <summary>
        /// 文档面板浮动
        /// </summary>
        /// <returns>切换成功与否</returns>
        bool FloatDocumentPane(string absulotePath);

        /// <summary>
        /// 文档面板Pin
        /// </summary>
        bool PinDocumentPane(DocumentViewModelBase.DocumentType documentType, string filePath);

        /// <summary>
        /// 获取对应工作区中当前面板
        /// </summary>
        /// <param name="targetArea">所在工作区</param>
        /// <returns></returns>
        RadPane GetSelectedPane(string targetArea);

        /// <summary>
        /// 打开的文档执行操作
        /// </summary>
        /// <param name="handlerKey">操作</param>
        void BoardcastCommandHandler(DocumenHanders handlerKey);

        /// <summary>
        /// 激活指定的工作区面板
        /// </summary>
        /// <param name="index">工作区中文档索引</param>
        /// <param name="targetArea">工作区关键字</param>
        /// <returns></returns>
        bool ActiveSpecifedPane(int index, string targetArea);

        /// <summary>
        /// Renames the header of the document opened from filePath; returns whether the rename
        /// succeeded.
        /// </summary>
        bool RenameDocumentHeader(string filePath, string newHeader);

        /// <summary>
        /// 获取工作区大小管理服务
        /// </summary>
        /// <returns></returns>
        IWorkAreaSizeManagerService GetWorkAreaSizeManagerService();
    }
}
