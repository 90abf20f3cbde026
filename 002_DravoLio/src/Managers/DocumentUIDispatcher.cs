/*
 * Routes document-related UI requests to the document manager service and passes document change
 * notifications on to registered callbacks. The file-path overload of OpenDocument maps a suffix
 * to a document type and work area. The typed overload then shows a localized alert and returns
 * false when the file is missing, already open in another program, or too large; otherwise it
 * hands off to AddDocument. OpenProjectPojoFile extracts a project node's file from the project
 * zip into the temp directory and opens it with arguments that depend on the node type. The
 * constructor subscribes to messenger notifications, and their handlers invoke each registered
 * delegate with the manager's work areas.
 */
using GalaSoft.MvvmLight.Messaging;
using DravoLio.Managers.Services;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Helpers;
using DravoLio.ViewModels;
using DravoLio.Views.Pojo;
using DravoLio.Views.Pojo.ProjectExplorer;
using NLog;
using NLog.LayoutRenderers;
using NLog.Targets.Wrappers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Telerik.Windows.Controls;
using System.IO;
using static DravoLio.ViewModels.DocumentViewModelBase;
using System.Linq;
using NGettext.Wpf;

namespace DravoLio.Managers
{
    /// <summary>
    /// Most methods forward directly to the injected document manager; only opening documents and
    /// dispatching notifications carry logic of their own.
    /// </summary>
    public class DocumentUIDispatcher : IDocumentUIDispatcherService
    {
        #region Fields
        private IDocumentManagerService _documentManager;
        private IWorkAreaSizeManagerService _sizeManager;
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// These callbacks run in registration order whenever a "DocumentChange" message arrives;
        /// RegistDocumentChangedDelegate keeps duplicates out.
        /// </summary>
        private List<DocumentChangedDelegate> _documentChangedDelegates = new List<DocumentChangedDelegate>();
        /// <summary>
        /// These callbacks run in registration order whenever a "DocumentStateChange" message
        /// arrives; RegistDocumentStateChangedDelegate keeps duplicates out.
        /// </summary>
        private List<DocumentStateChangedDelegate> _documentStateChangedDelegates = new List<DocumentStateChangedDelegate>();

        #endregion

        #region Constructures
        /// <summary>
        /// The manager must be non-null because its size manager is fetched at once. The
        /// constructor also registers this instance with the default messenger for both
        /// notification types, so its handlers fire for matching messages sent after construction.
        /// </summary>
        public DocumentUIDispatcher(IDocumentManagerService documentManager)
        {
            this._documentManager = documentManager;
            // The size manager is fetched once here, and SizeManager returns this cached reference
            // rather than asking the manager again.
            this._sizeManager = this._documentManager.GetWorkAreaSizeManagerService();
            //监听文档改变消息
            Messenger.Default.Register<NotificationMessage<DocumentChangedRoute>>(this, HandleDocumentChangeDelegate);
            //监听文档状态改变消息
            Messenger.Default.Register<NotificationMessage<DocumentStateChangedRoute>>(this, HandleDocumentStateChangeDelegate);
        }
        #endregion
        #region Properties
        public IWorkAreaSizeManagerService SizeManager => _sizeManager;
        #endregion
        #region Methods
        /// <summary>
        /// 注册工作区域
        /// 创建一个容器用于储存相应工作区域窗口的 RadPane 集合
        /// </summary>
        /// <param name="key">工作区域 Registkey</param>
        /// <param name="Panes">每个工作区域窗口的 RadPane 集合</param>
        public bool RegistWorkArea(string key, ObservableCollection<RadPane> Panes)
        {
            if (string.IsNullOrEmpty(key) && Panes == null)
            {
                return false;
            }
            return this._documentManager.RegistWorkArea(key, Panes);
        }

        /// <summary>
        /// 注销工作区域
        /// </summary>
        /// <param name="key">窗口标识</param>
        public bool UnregistWorkArea(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return false;
            }
            return this._documentManager.UnregistWorkArea(key);
        }

        /// <summary>
        /// 加载新文档
        /// 形式参数中有一些特殊类型的文档所需要的特殊信息，在 UI 界面可以打开不同类型的文档，对外的接口应保持相同的形式参数，在适配器2 中根据不同的文档类型添加不同的形式参数
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <param name="args">形式参数序列</param>
        /// <returns>true:成功  false:失败</returns>
        public bool OpenDocument(string filePath, object[] args = null)
        {
            // The suffix is compared with exact lower-case strings. For example, "model.ctl" goes
            // to the NONMEM editor in "EditorGroupArea" and "data.csv" to the Xlsx viewer in
            // "InputGroupArea". Any other suffix returns false without opening anything.
            var suffix = FileHelper.GetScriptFileSuffix(filePath);
            //打开NONMEM编辑文件
            if (suffix.Equals(".ctl") || suffix.Equals(".mod"))
            {
                return OpenDocument(DocumentType.NONMEM, "EditorGroupArea", filePath, args);
            }
            else if (suffix.Equals(".r"))
            {
                return false;
            }
            else if (suffix.Equals(".csv") || suffix.Equals(".xlsx") || suffix.Equals(".fit"))
            {
                return OpenDocument(DocumentType.Xlsx, "InputGroupArea", filePath, args);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 加载新文档
        /// 形式参数中有一些特殊类型的文档所需要的特殊信息，在 UI 界面可以打开不同类型的文档，对外的接口应保持相同的形式参数，在适配器2 中根据不同的文档类型添加不同的形式参数
        /// </summary>
        /// <param name="documentType">文档类型</param>
        /// <param name="workArea">RadPane 所在工作区域，目前可分为输入输出区和编辑区</param>
        /// <param name="filePath">文件路径</param>
        /// <param name="args">形式参数序列</param>
        /// <returns>true:成功  false:失败</returns>
        public bool OpenDocument(DocumentType documentType, string workArea, string filePath = null, object[] args = null)
        {
            // An empty area name fails before any type or file check runs.
            if (string.IsNullOrEmpty(workArea))
            {
                return false;
            }
            // GetExtension returns null for a null path, and the IsNullOrEmpty check below allows
            // for that, so documents created without a file still pass this switch.
            var extension = System.IO.Path.GetExtension(filePath);
            switch (documentType)
            {
                case DocumentType.Xlsx:
                    // An Xlsx document refuses ".dat" files even when this overload is called
                    // directly rather than through the suffix mapping.
                    if (!string.IsNullOrEmpty(extension) && extension.Equals(".dat"))
                    {
                        return false;
                    }
                    break;

                default:
                    break;
            }
            // Documents opened without a path skip all file checks and go straight to the manager.
            if (filePath != null)
            {

                // The three alerts below share one parameter set, owned by the main window; each
                // case sets only Header and Content before showing it.
                var dp = new DialogParameters
                {
                    OkButtonContent = Translation._("确定"),
                    Owner = Application.Current.MainWindow,
                    WindowStyle = Application.Current.Resources["CustomizedWindowStyle"] as Style,
                    ContentStyle = Application.Current.Resources["AlertContentStyle"] as Style
                    
                };
                if (!File.Exists(filePath))
                {
                    dp.Header = Translation._("错误");
                    dp.Content = Translation._("文件不存在。");
                    RadWindow.Alert(dp);
                    return false;
                }
                // This check comes after the existence check, so a missing file gets the
                // missing-file alert rather than this one.
                if (FileHelper.CheckFileHasAlreadyOpened(filePath))
                {
                    dp.Header = Translation._("信息");
                    dp.Content = Translation._("该文件已在其他程序中打开，请关闭其他程序并重新在 DravoLio 中打开该文件。");
                    RadWindow.Alert(dp);
                    return false;
                }
                // Files larger than 300 MB, as measured by the helper, are refused; a file of
                // exactly 300 still opens.
                if (FileHelper.GetFileSizeWithMB(filePath) > 300)
                {
                    dp.Header = Translation._("信息");
                    dp.Content = Translation._("文件大于 300 MB，请使用其他程序打开。");
                    RadWindow.Alert(dp);
                    return false;
                }
            }
            // The manager's result is returned unchanged, so false can also come from AddDocument
            // itself.
            return this._documentManager.AddDocument(documentType, workArea, filePath, args);
        }

        /// <summary>
        /// 关闭指定的文档
        /// </summary>
        /// <param name="targetPane">目标文档</param>
        /// <returns>true:success  false:falure</returns>
        public bool CloseDocument(RadPane targetPane)
        {
            return this._documentManager.CloseDocument(targetPane);
        }

        /// <summary>
        /// 关闭指定的文档
        /// </summary>
        /// <param name="absulotePath">文档路径</param>
        /// <returns>true:success  false:falure</returns>
        public bool CloseDocument(string absulotePath)
        {
            return this._documentManager.CloseDocument(absulotePath);
        }

        /// <summary>
        /// 将活动的数据文件窗口设置为浮动
        /// </summary>
        /// <param name="absulotePath">文档路径</param>
        /// <returns>是否成功</returns>
        public bool FloatDocumentPane(string absulotePath)
        {
            return this._documentManager.FloatDocumentPane(absulotePath);
        }

        /// <summary>
        /// 将指定的 Pane 窗口设置钉住处理状态
        /// </summary>
        /// <param name="documentType">文档类型</param>
        /// <param name="filePath">文件路径</param>
        /// <returns>已位于钉住状态返回true</returns>
        public bool PinDocumentPane(DocumentType documentType, string filePath)
        {
            return this._documentManager.PinDocumentPane(documentType, filePath);
        }

        /// <summary>
        /// 获取目标工作区域当前活动的文档窗口
        /// </summary>
        /// <param name="targetArea">工作区域</param>
        /// <returns>若目标工作区域不存在活动的Pane窗口则返回null</returns>
        public RadPane GetSelectedPane(string targetArea)
        {
            return this._documentManager.GetSelectedPane(targetArea);
        }

        /// <summary>
        /// The handler key is passed unchanged to the manager, which decides which documents
        /// receive it.
        /// </summary>
        public void BoardcastCommandHandler(DocumenHanders handlerKey)
        {
            this._documentManager.BoardcastCommandHandler(handlerKey);
        }

        /// <summary>
        /// 重命名文档 RadPane 窗口中的 Header 属性
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <param name="newHeader">新的 Header</param>
        public bool RenameDocumentHeader(string filePath, string newHeader)
        {
            return this._documentManager.RenameDocumentHeader(filePath, newHeader);
        }

        /// <summary>
        /// 适用于报告节点的打开方式，打开一个模型结果的 Excel 文件
        /// </summary>
        /// <param name="pojo">节点的Pojo实体对象</param>
        public Boolean OpenProjectPojoFile(ProjectPojo pojo, Boolean reload = false)
        {
            // Each node type picks the ID that names the file and the file's extension. Any other
            // node type returns false before anything is extracted.
            String workflowId = null;
            String extension = null;
            switch (pojo.NodeType)
            {
                case ProjectPojo.ProjectNodeType.Dataset:
                    workflowId = pojo.ID;
                    extension = ".csv";
                    break;
                case ProjectPojo.ProjectNodeType.Workflow:
                    // A workflow node opens its Results child's file, so it reads the same
                    // workbook as that Results node.
                    workflowId = (pojo as WorkflowPojo).Results.ID;
                    extension = ".xlsx";
                    break;
                case ProjectPojo.ProjectNodeType.Results:
                case ProjectPojo.ProjectNodeType.Result:
                    workflowId = pojo.ID;
                    extension = ".xlsx";
                    break;
                default:
                    return false;
            }

            // Only the part of the ID before the first '@' names the file. For example, a Result
            // ID "abc@2" gives "abc.xlsx", which is read from "data/abc.xlsx" in the project zip.
            String pojoReportFileName = workflowId.Split('@').FirstOrDefault() + extension;
            // The temp directory and file name are joined by plain concatenation, with no
            // separator inserted.
            String extractedFile = Common.AllTempDirectory + pojoReportFileName;

            // 抽取文件
            if (!ProjectHelper.GetInstance().ExtractFile(EnvironmentManager.ZipFilePath, "data/" + pojoReportFileName, extractedFile)) { return false; }
            // Both the extraction result and the file's presence on disk must succeed before
            // anything is opened.
            if (!File.Exists(extractedFile)) { return false; }
            if (pojo.NodeType == ProjectPojo.ProjectNodeType.Dataset)
            {
                // A dataset document takes {dataset id, display name}, as in OpenDatasetFile, so
                // that saving writes back to data/<id>.csv.
                return OpenDocument(DocumentType.CustomCsvSpreadsheet, "InputGroupArea", extractedFile, new object[] { pojo.ID, pojo.Name, reload });
            }
            if (pojo.NodeType == ProjectPojo.ProjectNodeType.Workflow)
            {
                // The first argument is a result index. Workflow and Results nodes pass 0, taking
                // the display name from the node itself or, for Results, from its parent.
                return OpenDocument(DocumentType.Xlsx, "InputGroupArea", extractedFile, new object[] { 0, pojo.Name, reload });
            }
            if (pojo.NodeType == ProjectPojo.ProjectNodeType.Results)
            {
                return OpenDocument(DocumentType.Xlsx, "InputGroupArea", extractedFile, new object[] { 0, pojo.Parent.Name, reload });
            }
            if (pojo.NodeType == ProjectPojo.ProjectNodeType.Result)
            {
                // The text after the first '@' is parsed as the index, so "abc@2" opens result 2.
                // A Result ID is therefore expected to contain '@' followed by an integer.
                int resultIndex = int.Parse(workflowId.Split('@')[1]);
                String modelName = null;
                // The model name comes from the nearest Workflow node among the parent and
                // grandparent. If neither is a workflow, it stays null and is passed as null.
                if (pojo.Parent.NodeType == ProjectPojo.ProjectNodeType.Workflow) { modelName = pojo.Parent.Name; }
                else if (pojo.Parent.Parent.NodeType == ProjectPojo.ProjectNodeType.Workflow) { modelName = pojo.Parent.Parent.Name; }
                return OpenDocument(DocumentType.Xlsx, "InputGroupArea", extractedFile, new object[] { resultIndex, modelName, reload });
            }

            return false;
        }

        public void OpenDatasetFile(String filePath, DatasetPojo pojo)
        {
            // Unlike the Dataset branch of OpenProjectPojoFile, no reload flag is passed, so the
            // argument array has two entries. The result of OpenDocument is discarded.
            OpenDocument(DocumentType.CustomCsvSpreadsheet, "InputGroupArea", filePath, new object[] { pojo.ID, pojo.Name });
        }

        /// <summary>
        /// 激活指定的文档窗口
        /// </summary>
        /// <param name="index">窗口索引</param>
        /// <param name="targetArea">窗口所在的区域名</param>
        public bool ActiveSpecifedPane(int index, string targetArea)
        {
            return this._documentManager.ActiveSpecifedPane(index, targetArea);
        }

        /// <summary>
        /// 注册文档变化（Close，Save As，Drop）委托
        /// </summary>
        public bool RegistDocumentChangedDelegate(DocumentChangedDelegate documentChangedDelegate)
        {
            // Contains compares delegates by target and method, so registering the same method on
            // the same instance again returns false.
            if (_documentChangedDelegates.Contains(documentChangedDelegate)) { return false; }
            this._documentChangedDelegates.Add(documentChangedDelegate);
            return true;
        }

        /// <summary>
        /// 注册文档状态变化（IsEditing, IsModified, IsSaved）委托
        /// </summary>
        public bool RegistDocumentStateChangedDelegate(DocumentStateChangedDelegate documentStateChangedDelegate)
        {
            // Duplicate state callbacks are rejected in the same way, by target and method.
            if (_documentStateChangedDelegates.Contains(documentStateChangedDelegate)) { return false; }
            this._documentStateChangedDelegates.Add(documentStateChangedDelegate);
            return true;
        }

        /// <summary>
        /// 文档变化（Close，Save As，Drop）委托
        /// </summary>
        private void HandleDocumentChangeDelegate(NotificationMessage<DocumentChangedRoute> msg)
        {
            // Messages with any other notification text are ignored, even when their content type
            // matches.
            if (null == msg || msg.Notification != "DocumentChange") { return; }
            DocumentChangedRoute route = msg.Content;
            if (null != this._documentChangedDelegates)
            {
                foreach (DocumentChangedDelegate documentChangedDelegate in this._documentChangedDelegates)
                {
                    // Each callback receives the route plus the manager's work areas, read again
                    // for every call.
                    documentChangedDelegate.Invoke(route, this._documentManager.WorkAreas);
                }
            }
        }

        /// <summary>
        /// 文档状态变化（IsEditing,IsModified,IsSaved）委托
        /// </summary>
        private void HandleDocumentStateChangeDelegate(NotificationMessage<DocumentStateChangedRoute> msg)
        {
            // As with document changes, only the exact "DocumentStateChange" text is handled;
            // other messages of this type are dropped.
            if (null == msg || msg.Notification != "DocumentStateChange") { return; }
            DocumentStateChangedRoute route = msg.Content;
            if (null != this._documentStateChangedDelegates)
            {
                foreach (DocumentStateChangedDelegate documentStateChangedDelegate in this._documentStateChangedDelegates)
                {
                    // The route from the message is passed unchanged to each callback, together
                    // with the current work areas.
                    documentStateChangedDelegate.Invoke(route, this._documentManager.WorkAreas);
                }
            }
        }
        #endregion
    }
}
