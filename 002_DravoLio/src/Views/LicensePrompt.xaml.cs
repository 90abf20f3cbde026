using System.Windows.Controls;

namespace DravoLio.Views
{
    /// <summary>
    /// Licence expiry reminder shown in a RadWindow by EnvironmentManager; its XAML creates the
    /// LicensePromptViewModel that the caller fills.
    /// </summary>
    public partial class LicensePrompt : UserControl
    {
        public LicensePrompt()
        {
            InitializeComponent();
        }
    }
}
