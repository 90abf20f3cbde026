/*
 * Declares a service that loads string-keyed module groups from a path named XmlPath and handles a
 * WorkflowPojo for a project path.
 */
using DravoLio.ViewModels;
using DravoLio.Views.Pojo.ProjectExplorer;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DravoLio.Services
{
    public interface IModuleImportDocumentService
    {
        ObservableCollection<KeyValuePair<string, ObservableCollection<ModuleGroup>>> LoadModuleList(string XmlPath);

        bool JsonDeserializeToMasjson(string projPath, WorkflowPojo workflowPojo);
    }
}
