/*
 * Wraps a FileInfo as a selectable item for data binding. It exposes the file name without its
 * extension, the containing directory's name as Module, and an IsSelected flag that raises
 * PropertyChanged only when its value actually changes. Params and KeyOptions start empty, can be
 * replaced through public setters, and raise no notifications.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;

namespace DravoLio.ViewModels
{
    public class CodeTemplateFile : INotifyPropertyChanged
    {
        private FileInfo _fileInfo;
        private bool _isSelected;

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
        public CodeTemplateFile(FileInfo fileInfo)
        {
            _fileInfo = fileInfo;
            this.Params = new ObservableCollection<string>();
            this.KeyOptions = new Dictionary<string, string>();
            // Module is read once here from the parent directory's name and is not recomputed
            // afterwards.
            this.Module = fileInfo.Directory.Name;
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if(_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }
        public string FileName
        {
            get
            {
                return Path.GetFileNameWithoutExtension(_fileInfo.Name);
            }
        }
        public ObservableCollection<string> Params { get; set; }
        public Dictionary<string, string> KeyOptions { get; set; }
        public string Module { get; private set; }
    }
}
