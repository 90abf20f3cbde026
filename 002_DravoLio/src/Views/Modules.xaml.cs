/*
 * Code-behind for a modules view that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace DravoLio.Views
{
    /// <summary>
    /// Modules.xaml 的交互逻辑
    /// </summary>
    public partial class Modules : UserControl
    {
        public Modules()
        {
            InitializeComponent(); 
        }
    }
}
