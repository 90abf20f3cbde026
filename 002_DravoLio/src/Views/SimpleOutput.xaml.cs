/*
 * Code-behind whose constructor only loads the control's XAML layout.
 */
using System.Windows.Controls;

namespace DravoLio.Views
{
    /// <summary>
    /// SimpleOutput.xaml 的交互逻辑
    /// </summary>
    public partial class SimpleOutput : UserControl
    {
        public SimpleOutput()
        {
            InitializeComponent();
        }
    }
}
