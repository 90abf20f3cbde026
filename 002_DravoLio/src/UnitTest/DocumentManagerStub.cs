/*
 * Subclass of DocumentManager whose AddDocument only checks that the target area is a key in the
 * base's _workAreas; it ignores the document type and file path and creates nothing.
 */
using System.Linq;
using Telerik.Windows.Controls;
using DravoLio.Factorys.Services;
using DravoLio.Managers.Services;
using DravoLio.ViewModels;

namespace DravoLio.UnitTest
{
    public class DocumentManagerStub : Managers.DocumentManager
    {
        public DocumentManagerStub(IDocumentFactoryService documentFactoryService, IWorkAreaSizeManagerService workAreaSizeManagerService)
            : base(documentFactoryService, workAreaSizeManagerService)
        {
        }

        public bool AddDocument(DocumentViewModelBase.DocumentType documentType, string targetArea, string filePath)
        {
            // A null, empty or unregistered name gives false.
            if (string.IsNullOrEmpty(targetArea) ||
                !_workAreas.Keys.Contains(targetArea)) return false;
            return true;
        }
    }
}
