using System.Collections.ObjectModel;

namespace DravoLio.Views.Pojo
{
    /// <summary>
    /// Directory node for the explorer tree. It has a full path and a display name.
    /// </summary>
    public class ExplorerDirectory
    {

        public ExplorerDirectory(string fullPath, string name)
        {
            this.FullPath = fullPath;
            this.Name = name;
            // Children starts empty and can be replaced only inside the class. Its entries are
            // typed as object.
            this.Children = new ObservableCollection<object>();
        }

        /// <summary>
        /// Gets or sets the full path.
        /// </summary>

        public string FullPath
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the children.
        /// </summary>
        /// <value>The children.</value>
        public ObservableCollection<object> Children
        {
            get;
            private set;
        }
    }
}
