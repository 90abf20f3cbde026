using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace DravoLio.Views
{
    /// <summary>
    /// Interaction logic for Welcome.xaml
    /// </summary>
    public partial class Welcome : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public Welcome()
        {
            // Welcome page shown in the pinned first document tab; all its content is in XAML.
            InitializeComponent();
        }
    }
}
