namespace DravoLio.Views.Pojo
{
    /// <summary>
    /// File leaf of the explorer tree. Unlike ExplorerDirectory, it has no Children collection to
    /// fill.
    /// </summary>
    public class ExplorerFile
    {
        public ExplorerFile(string fullPath, string name)
        {
            this.FullPath = fullPath;
            this.Name = name;
        }


        /// <summary>
        /// Gets or sets the full path.
        /// </summary>
        /// <value>The full path.</value>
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
    }
}
