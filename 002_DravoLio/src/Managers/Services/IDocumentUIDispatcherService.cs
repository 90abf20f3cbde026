using DravoLio.ViewModels;
using DravoLio.Views.Pojo.ProjectExplorer;
using Telerik.Windows.Controls;
using System.Collections.ObjectModel;

namespace DravoLio.Managers.Services
{
    /// <summary>
    /// 文档界面调度服务
    /// </summary>
    public interface IDocumentUIDispatcherService
    {
        /// <summary>
        /// 工作区大小管理
        /// </summary>
        IWorkAreaSizeManagerService SizeManager { get; }

        /// <summary>
        /// 注册工作区
        /// </summary>
        /// <param name="key">工作区关键字</param>
        /// <param name="Panes">关联文档面板</param>
        /// <returns>注册状态</returns>
        bool RegistWorkArea(string key, ObservableCollection<RadPane> Panes);
        /// <summary>
        /// 注销工作区
        /// </summary>
        /// <param name="key">工作区关键字</param>
        /// <returns>状态</returns>
        bool UnregistWorkArea(string key);

        /// <summary>
        /// 打开文档
        /// </summary>
        /// <param name="filePath">文档文件路径</param>
        /// <param name="args">额外参数</param>
        /// <returns>打开是否成功</returns>
        bool OpenDocument(string filePath, object[] args = null);

        /// <summary>
        /// Opens a document of an explicit type in the named work area; without a file path it
        /// opens as a new document, as the factory does.
        /// </summary>
        bool OpenDocument(DocumentViewModelBase.DocumentType documentType, string workArea, string filePath = null, object[] args = null);

        /// <summary>
        /// 关闭文档
        /// </summary>
        /// <param name="targetPane">目标文档面板</param>
        /// <returns>关闭是否成功</returns>
        bool CloseDocument(RadPane targetPane);

        /// <summary>
        /// 关闭一个打开阐释文件
        /// </summary>
        /// <param name="absulotePath">打开文档的绝对路径</param>
        /// <returns>关闭文档成功与否</returns>
        bool CloseDocument(string absulotePath);

        /// <summary>
        /// 文档面板Pin
        /// </summary>
        bool PinDocumentPane(DocumentViewModelBase.DocumentType documentType, string filePath);

        /// <summary>
        /// 文档面板浮动
        /// </summary>
        /// <returns>切换成功与否</returns>
        bool FloatDocumentPane(string absulotePath);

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
        /// 重命名文档标题头
        /// </summary>
        /// <param name="filePath">文档文件路径</param>
        /// <param name="newHeader">新文档头文件</param>
        /// <returns></returns>
        bool RenameDocumentHeader(string filePath, string newHeader);

        /// <summary>
        /// Opens a dataset file from the project explorer, with the explorer node describing it.
        /// </summary>
        void OpenDatasetFile(string filePath, DatasetPojo pojo);

        /// <summary>
        /// 打开项目资源管理器中工作流配置文件
        /// </summary>
        /// <param name="pojo">工作流</param>
        /// <param name="reload">是否重新加载</param>
        /// <returns>成功与否</returns>
        bool OpenProjectPojoFile(ProjectPojo pojo, bool reload = false);

        /// <summary>
        /// 激活指定的工作区面板
        /// </summary>
        /// <param name="index">工作区中文档索引</param>
        /// <param name="targetArea">工作区关键字</param>
        /// <returns></returns>
        bool ActiveSpecifedPane(int index, string targetArea);

        /// <summary>
        /// 注册文档变更委托
        /// </summary>
        /// <param name="documentChangedDelegate">文档变更执行</param>
        /// <returns>注册是否成功</returns>
        bool RegistDocumentChangedDelegate(DocumentChangedDelegate documentChangedDelegate);

        /// <summary>
        /// 注册文档状态变更委托
        /// </summary>
        /// <param name="documentStateChangedDelegate">文档变更执行</param>
        /// <returns>注册是否成功</returns>
        bool RegistDocumentStateChangedDelegate(DocumentStateChangedDelegate documentStateChangedDelegate);
    }
}
