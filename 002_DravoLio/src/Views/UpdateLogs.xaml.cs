using System.Windows.Controls;

namespace DravoLio.Views
{
    /// <summary>
    /// Release notes of the enabled editions, opened by HeaderViewModel; the XAML creates its
    /// UpdateLogsViewModel.
    /// </summary>
    public partial class UpdateLogs : UserControl
    {
        public UpdateLogs()
        {
            InitializeComponent();
        }
    }
}
