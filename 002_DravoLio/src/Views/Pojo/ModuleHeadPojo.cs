/*
 * Tree node with a display name, a key, a parent link and an observable list of children. It
 * raises property change notifications when Name, Key or Child is replaced with a different value.
 * The constructor gives each node an empty child list but does not add the node to its parent's
 * list, so callers must link both directions themselves. ModuleKey climbs the parent links and
 * returns the root node's Key.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DravoLio.Views.Pojo
{
    public class ModuleHeadPojo: INotifyPropertyChanged
    {
        private string _name;
        private string _key;
        private ObservableCollection<ModuleHeadPojo> _child;

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if(_name != value)
                {
                    _name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }
        public string Key
        {
            get
            {
                return _key;
            }
            set
            {
                if(_key != value)
                {
                    _key = value;
                    this.OnPropertyChanged("Key");
                }
            }
        }
        public ObservableCollection<ModuleHeadPojo> Child
        {
            get
            {
                return _child;
            }
            set
            {
                if(_child != value)
                {
                    _child = value; 
                    this.OnPropertyChanged("Child");
                }
            }
        }

        /// <summary>
        /// Returns the node itself, which gives bindings a path to the whole object.
        /// </summary>
        public ModuleHeadPojo Self
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// A plain public field, not a property, so changing it raises no notification.
        /// </summary>
        public ModuleHeadPojo Parent;
        public ModuleHeadPojo(string name, string key, ModuleHeadPojo parent)
        {
            this.Name = name;
            this.Key = key;
            this.Parent = parent;
            this.Child = new ObservableCollection<ModuleHeadPojo>();
        }

        public string ModuleKey
        {
            get
            {
                // Example: if root A has child x, which has child y, then y.ModuleKey returns A's
                // Key. A node with no parent returns its own Key.
                ModuleHeadPojo node = this;
                while (node.Parent != null)
                {
                    node = node.Parent;
                }
                return node.Key;
            }
        }

        /// <summary>
        /// Lets callers raise a notification for any name, such as ModuleKey, which is computed and
        /// never raises one by itself.
        /// </summary>
        public void RefreshProperty(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }
}
