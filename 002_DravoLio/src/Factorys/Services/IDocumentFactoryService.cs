using DravoLio.ViewModels;
using Telerik.Windows.Controls;

namespace DravoLio.Factorys.Services
{
    /// <summary>
    /// 中文档Manager
    /// </summary>
    public interface IDocumentFactoryService
    {
        /// <summary>
        /// 获取文档实例
        /// </summary>
        /// <param name="documentType">文档类型</param>
        /// <param name="documentHeader">文档标题</param>
        /// <param name="filePath">文件路径</param>
        /// <returns></returns>
        RadPane GetDocumentInstance(DocumentViewModelBase.DocumentType documentType, string documentHeader, string filePath = null, object[] args = null);
    }
}
