using System.Windows.Controls;

namespace DravoLio.Views
{
    /// <summary>
    /// Copy model dialog (PsN update_inits); the XAML creates a CopyModelViewModel per dialog,
    /// which reads the source model the callers set before constructing this view.
    /// </summary>
    public partial class CopyModel : UserControl
    {
        public CopyModel()
        {
            InitializeComponent();
        }
    }
}
