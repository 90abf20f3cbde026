namespace DravoLio.Services
{
    /// <summary>
    /// 文档服务接口
    /// </summary>
    public interface IDocument
    {
        /// <summary>
        /// 打开文档文件
        /// </summary>
        /// <param name="header">文档的文档</param>
        /// <param name="args">额外参数</param>
        /// <returns>状态</returns>
        bool Open(string header, object[] args = null);

        /// <summary>
        /// 打开文档文件
        /// </summary>
        /// <param name="filePath">文件的绝对路径</param>
        /// <param name="args">额外参数</param>
        /// <returns>只读</returns>
        bool OpenFile(string filePath, object[] args = null);

        /// <summary>
        /// 关闭文档
        /// </summary>
        /// <returns>关闭是否成功</returns>
        bool Close();

        /// <summary>
        /// Redo操作处理
        /// </summary>
        void RedoHandler();
        /// <summary>
        /// Undo操作处理
        /// </summary>
        void UndoHandler();
        /// <summary>
        /// Copy操作处理
        /// </summary>
        void CopyHandler();
        /// <summary>
        /// Cut操作处理
        /// </summary>
        void CutHandler();
        /// <summary>
        /// Paste操作处理
        /// </summary>
        void PasteHandler();
        /// <summary>
        /// Save操作处理
        /// </summary>
        void SaveHandler();
        /// <summary>
        /// SaveAs操作处理
        /// </summary>
        void SaveAsHandler();
    }
}
