/*
 * Code-behind for a footer view that only loads its XAML-defined content.
 */
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;

namespace DravoLio.Views
{
    /// <summary>
    /// Footer.xaml 的交互逻辑
    /// </summary>
    public partial class Footer : UserControl
    {
        public Footer()
        {
            InitializeComponent();
        }
    }
}
