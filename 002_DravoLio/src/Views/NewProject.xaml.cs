using System.Windows.Controls;

namespace DravoLio.Views
{
    /// <summary>
    /// New project dialog, opened by HeaderViewModel; the XAML creates its NewProjectViewModel.
    /// </summary>
    public partial class NewProject : UserControl
    {
        public NewProject()
        {
            InitializeComponent();
        }
    }
}
