/*
 * Workspace model that stands apart from the explorer nodes and implements INotifyPropertyChanged
 * itself. Only WorkingDirectory notifies, and only on a real change. The two file collections are
 * plain auto-properties.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DravoLio.Views.Pojo.ProjectExplorer
{
    /// <summary>
    /// 工作区pojo
    /// </summary>
    public class WorkspacePojo : INotifyPropertyChanged
    {
        private string _workingDirectory;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Empty, so EditorFiles and DataFiles stay null until a caller assigns them.
        /// </summary>
        public WorkspacePojo()
        {
        }

        /// <summary>
        /// Raises nothing when no handler is attached; the name passed must match the property name
        /// for bindings to refresh.
        /// </summary>
        protected virtual void OnPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        /// <summary>
        /// 工作目录
        /// </summary>
        public string WorkingDirectory
        {
            set
            {
                if (_workingDirectory != value)
                {
                    _workingDirectory = value;
                    OnPropertyChanged("WorkingDirectory");
                }
            }
            get
            {
                return _workingDirectory;
            }
        }

        /// <summary>
        /// 编辑器
        /// </summary>
        public ObservableCollection<PlotPojo> EditorFiles { set; get; }

        /// <summary>
        /// 数据集
        /// </summary>
        public ObservableCollection<LstPojo> DataFiles { set; get; }
    }
}
