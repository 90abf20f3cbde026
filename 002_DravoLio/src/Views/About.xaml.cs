using Telerik.Windows.Controls;

namespace DravoLio.Views
{
    /// <summary>
    /// About box, opened as a dialog by HeaderViewModel; bound to the AboutViewModel of the
    /// locator.
    /// </summary>
    public partial class About : RadWindow
    {
        public About()
        {
            InitializeComponent();
        }
    }
}
