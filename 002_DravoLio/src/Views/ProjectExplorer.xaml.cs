using DravoLio.ViewModels;

namespace DravoLio.Views
{
    /// <summary>
    /// A custom WPF UserControl. 
    /// </summary>
    public partial class ProjectExplorer : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Project explorer view; its logic is all in XAML bindings.
        /// </summary>
        public ProjectExplorer()
        {
            InitializeComponent();
        }
    }
}
