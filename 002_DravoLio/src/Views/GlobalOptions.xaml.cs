using System.Windows.Controls;

namespace DravoLio.Views
{
    /// <summary>
    /// Global settings dialog, opened by HeaderViewModel; bound to the GlobalOptionsViewModel of
    /// the locator.
    /// </summary>
    public partial class GlobalOptions : UserControl
    {
        public GlobalOptions()
        {
            InitializeComponent();
        }
    }
}
