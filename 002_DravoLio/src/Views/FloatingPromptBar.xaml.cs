/*
 * Exposes the view model's PromptPojo as its own property once the markup is loaded, so a hosting
 * view can hand the same prompt object on.
 */
using DravoLio.ViewModels;
using DravoLio.Views.Pojo;
using System.Windows.Controls;

namespace DravoLio.Views
{
    /// <summary>
    /// FloatingPromptBar.xaml 的交互逻辑
    /// </summary>
    public partial class FloatingPromptBar : UserControl
    {
        public FloatingPromptPojo PromptPojo { get; set; }
        public FloatingPromptBar()
        {
            InitializeComponent();

           
            FloatingPromptBarViewModel vm = (FloatingPromptBarViewModel)this.DataContext;
            this.PromptPojo = vm.PromptPojo;
        }
    }
}
