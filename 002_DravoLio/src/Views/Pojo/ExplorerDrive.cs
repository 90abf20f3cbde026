using System.Collections.ObjectModel;

namespace DravoLio.Views.Pojo
{
    /// <summary>
    /// Represent a drive in the windows explorer.
    /// </summary>
    public class ExplorerDrive
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="ExplorerDrive"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="isReady">if set to <c>true</c> [is ready].</param>
        public ExplorerDrive(string name, bool isReady)
        {
            this.Name = name;
            this.IsReady = isReady;
            // Children starts empty and can be filled but not replaced from outside. Its entries
            // are typed as object, so any entry type can be added.
            this.Children = new ObservableCollection<object>();
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is ready.
        /// </summary>
        public bool IsReady
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the children.
        /// </summary>
        public ObservableCollection<object> Children
        {
            get;
            private set;
        }
    }
}
