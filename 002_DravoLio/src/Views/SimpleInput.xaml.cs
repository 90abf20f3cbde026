/*
 * Code-behind for a user control whose constructor only loads its XAML markup.
 */
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using DravoLio.Models;

namespace DravoLio.Views
{
    /// <summary>
    /// SimpleInput.xaml 的交互逻辑
    /// </summary>
    public partial class SimpleInput : UserControl
    {
        public SimpleInput()
        {
            InitializeComponent();
        }
    }
}
