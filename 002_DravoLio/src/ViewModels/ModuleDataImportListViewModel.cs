/*
 * Lets the user pick an existing dataset or workflow result from a copy of the project tree and
 * delivers it to another view model. SetTargetViewModel must be called first to record the
 * receiving view model and import mode and to rebuild the tree; selecting a Dataset or Result node
 * enables CanImport. The import command validates the chosen dataset on a background task, then on
 * the UI thread hands it to the target through IModuleImportDocument_Module.SetExternalDataset,
 * clears the stored state and closes the dialog. Cancel clears the same state and closes without
 * handing anything over.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using GalaSoft.MvvmLight.Command;

using DravoLio.Views.Pojo.ProjectExplorer;
using GalaSoft.MvvmLight.Threading;
using Telerik.Windows.Controls;
using DravoLio.Utilities.Helpers;
using DravoLio.Managers;

namespace DravoLio.ViewModels
{
    /// <summary>
    /// All the import of DravoLio external dataset will be put here 
    /// </summary>
    public class ModuleDataImportListViewModel : ViewModelBase
    {
        /// <summary>
        /// Passed unchanged to the target's SetExternalDataset; None is the value CleanParams
        /// resets to.
        /// </summary>
        public enum ImportMode
        {
            None,
            Data,
            DoseOrSlope,
            Initial
        }

        public ModuleDataImportListViewModel()
        {
            this._datasetCollection = new ObservableCollection<ProjectPojo>();

            this.ImportCommand = new RelayCommand<object>(ImportHandler);
            this.CancelCommand = new RelayCommand<object>(CancelHandler);

            // The tree is built here and again by each SetTargetViewModel call, so it reflects the
            // project items at that moment.
            this.RefreshDatasetCollection();
        }

        #region Commands
        public RelayCommand<object> ImportCommand { get; set; }

        public RelayCommand<object> CancelCommand { get; set; }
        #endregion

        #region Properties
        private ObservableCollection<ProjectPojo> _datasetCollection;

        public ObservableCollection<ProjectPojo> DatasetCollection
        {
            get { return _datasetCollection; }
            set
            {
                if (_datasetCollection != value)
                {
                    _datasetCollection = value;
                    OnPropertyChanged("DatasetCollection");
                }
            }
        }


        private ViewModelBase _targetViewModel;

        private ProjectPojo _selectedProjectPojo;
        public ProjectPojo SelectedProjectPojo
        {
            get { return _selectedProjectPojo; }
            set
            {
                if (_selectedProjectPojo != value)
                {
                    _selectedProjectPojo = value;
                    // Only Dataset and Result nodes can be imported; a null selection or any other
                    // node type, such as a group node, disables import.
                    if (this._selectedProjectPojo != null)
                    {
                        if (this._selectedProjectPojo.NodeType == ProjectPojo.ProjectNodeType.Dataset
                            || this._selectedProjectPojo.NodeType == ProjectPojo.ProjectNodeType.Result)
                        {
                            CanImport = true;
                        }
                        else
                        {
                            CanImport = false;
                        }
                    }
                    else
                    {
                        CanImport = false;
                    }

                    OnPropertyChanged("SelectedProjectPojo");
                }
            }
        }

        private Telerik.Windows.Controls.RadWindow _moduleWindow;

        private ImportMode _importMode;

        private bool _canImport;
        public bool CanImport
        {
            get { return _canImport; }
            set
            {
                if (_canImport != value)
                {
                    _canImport = value;
                    OnPropertyChanged("CanImport");
                }
            }
        }
        #endregion

        #region For ViewModels
        /// <summary>
        /// _canImport is reset through the field, so no PropertyChanged is raised for CanImport
        /// here.
        /// </summary>
        private void CleanParams()
        {
            _targetViewModel = null;
            _importMode = ImportMode.None;
            _moduleWindow = null;
            _canImport = false;
        }

        /// <summary>
        /// For model's DataImport, only this is used
        /// </summary>
        /// <param name="sender"></param>
        private void ImportHandler(object sender)
        {
            Telerik.Windows.Controls.RadWindow window = sender as Telerik.Windows.Controls.RadWindow;

            // Validation runs off the UI thread; anything touching the target or the window is
            // sent back through DispatcherHelper.UIDispatcher.
            Task.Run(() =>
           {
               //=== check the validity of this dataset 
               String throwMessage = string.Empty;
               // Problems are reported through throwMessage rather than an exception; a non-empty
               // message means the dataset failed the check, and the returned infos are not used.
               DataInfoHelper.GetDataInfosByDataId(EnvironmentManager.ZipFilePath, this._selectedProjectPojo.ID, ref throwMessage);
               if (!string.IsNullOrEmpty(throwMessage))
               {
                   // On failure the error dialog is shown, CanImport is set true again, the window
                   // stays open and the target is not called.
                   ViewModelBase.ThrowExceptionDialog(throwMessage);
                   this.CanImport = true;
                   return;
               }

               //=== passed validity test

               DispatcherHelper.UIDispatcher.Invoke(() =>
               {
                   // A target that does not implement the interface receives nothing, but the
                   // state is still cleared and the dialog closed.
                   if (this._targetViewModel is IModuleImportDocument_Module)
                   {
                       (this._targetViewModel as IModuleImportDocument_Module).SetExternalDataset(this._selectedProjectPojo,
                           this._importMode);
                   }

                   // Clearing before closing leaves this instance ready for the next
                   // SetTargetViewModel call.
                   this.CleanParams();
                   window.Close();
               });
           });
        }

        private void CancelHandler(object sender)
        {
            this.CleanParams();
            Telerik.Windows.Controls.RadWindow window = sender as Telerik.Windows.Controls.RadWindow;

            // Close runs through the UI dispatcher, as on the import path.
            DispatcherHelper.UIDispatcher.Invoke(() =>
             {
                 window.Close();
             });
        }

        #endregion

        /// <summary>
        /// Builds a detached tree for display: only the Data and Workflows groups of each project
        /// are copied, and within them only Dataset nodes, and Workflow nodes with their Result
        /// children. Datasets are copied with CopySelf, other levels are new nodes carrying only
        /// Name and ID, and groups are added even when they end up empty.
        /// </summary>
        private void RefreshDatasetCollection()
        {
            this.DatasetCollection = new ObservableCollection<ProjectPojo>();
            foreach (ProjectPojo workflow in ProjectExplorer.ProjectItems)
            {
                foreach (ProjectPojo child in workflow.Child)
                {
                    if (child.NodeType == ProjectPojo.ProjectNodeType.Datas)
                    {
                        DataPojo virtualDataPojo = new DataPojo();
                        CopyNameID(virtualDataPojo, child);

                        foreach (ProjectPojo item in child.Child)
                        {
                            if (item.NodeType == ProjectPojo.ProjectNodeType.Dataset)
                            {
                                // The cast assumes every node of type Dataset is a DatasetPojo;
                                // the copy is then reparented under the new Data node.
                                DatasetPojo virtualDatasetPojo = (DatasetPojo)item.CopySelf();
                                virtualDatasetPojo.Parent = virtualDataPojo;
                                CopyNameID(virtualDatasetPojo, item);

                                virtualDataPojo.Child.Add(virtualDatasetPojo);
                            }
                        }

                        this.DatasetCollection.Add(virtualDataPojo);
                    }

                    if (child.NodeType == ProjectPojo.ProjectNodeType.Workflows)
                    {
                        WorkflowsPojo virtualWorkflowsPojo = new WorkflowsPojo();
                        CopyNameID(virtualWorkflowsPojo, child);

                        foreach (ProjectPojo wfs in child.Child)
                        {
                            if (wfs.NodeType == ProjectPojo.ProjectNodeType.Workflow)
                            {
                                WorkflowPojo virtualWorkflowPojo = new WorkflowPojo();
                                virtualWorkflowPojo.Parent = virtualWorkflowsPojo;
                                CopyNameID(virtualWorkflowPojo, wfs);

                                foreach (ProjectPojo res in wfs.Child)
                                {
                                    if (res.NodeType == ProjectPojo.ProjectNodeType.Result)
                                    {
                                        ResultPojo virtualResultPojo = new ResultPojo();
                                        virtualResultPojo.Parent = virtualWorkflowPojo;
                                        CopyNameID(virtualResultPojo, res);
                                        virtualWorkflowPojo.Child.Add(virtualResultPojo);
                                    }
                                }

                                virtualWorkflowsPojo.Child.Add(virtualWorkflowPojo);
                            }
                        }

                        this.DatasetCollection.Add(virtualWorkflowsPojo);
                    }
                }
            }
        }

        /// <summary>
        /// Clearing ContextMenu keeps the project's context menu off the copies shown in this
        /// dialog.
        /// </summary>
        private void CopyNameID(ProjectPojo pojo, ProjectPojo source)
        {
            pojo.Name = source.Name;
            pojo.ID = source.ID;

            pojo.ContextMenu = null;
        }

        /// <summary>
        /// When this method is invoked, the following properties should be set as the
        /// correct values.
        /// </summary>
        public void SetTargetViewModel(ViewModelBase vm, ImportMode importMode, Telerik.Windows.Controls.RadWindow window = null)
        {
            this._targetViewModel = vm;
            this._importMode = importMode;
            this._moduleWindow = window;

            this.RefreshDatasetCollection();
        }
    }
}
