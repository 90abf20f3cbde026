/*
 * Code-behind for an output view; the constructor only loads the XAML-defined content.
 */
using System.Windows.Controls;
using Telerik.Windows.Controls.Docking;
using DravoLio.ViewModels;

namespace DravoLio.Views
{
    /// <summary>
    /// Output.xaml 的交互逻辑
    /// </summary>
    public partial class Output : UserControl
    {
        public Output()
        {
            InitializeComponent();
        }
    }
}
