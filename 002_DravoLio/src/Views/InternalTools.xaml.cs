using System.Windows.Controls;

namespace DravoLio.Views
{
    /// <summary>
    /// Internal tools dialog (VPC results export), opened by HeaderViewModel; bound to the
    /// InternalToolsViewModel of the locator.
    /// </summary>
    public partial class InternalTools : UserControl
    {
        public InternalTools()
        {
            InitializeComponent();
        }
    }
}
