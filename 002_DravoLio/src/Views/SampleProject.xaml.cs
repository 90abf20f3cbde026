using System.Windows.Controls;

namespace DravoLio.Views
{
    /// <summary>
    /// Sample project dialog, opened by HeaderViewModel and EditorViewModel; bound to the
    /// SampleProjectViewModel of the locator.
    /// </summary>
    public partial class SampleProject : UserControl
    {
        public SampleProject()
        {
            InitializeComponent();
        }
    }
}
