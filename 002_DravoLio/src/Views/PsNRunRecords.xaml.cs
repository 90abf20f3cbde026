/*
 * Code-behind for a user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace DravoLio.Views
{
    /// <summary>
    /// PsNRunRecords.xaml 的交互逻辑
    /// </summary>
    public partial class PsNRunRecords : UserControl
    {
        public PsNRunRecords()
        {
            this.InitializeComponent();
        }
    }
}
