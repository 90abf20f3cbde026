/*
 * Hands its PaneGroup, ToolBar and the prompt bar's PromptPojo to the view model after
 * InitializeComponent. It also adjusts its layout depending on whether a ToolWindow is found above
 * it in the visual tree.
 */
using DravoLio.ViewModels;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using Telerik.Windows.Controls.Docking;
using System.Windows;
using System.Windows.Media;
using DravoLio.Views.Pojo;
using DravoLio.Models;

namespace DravoLio.Views
{
    /// <summary>
    /// 模块导入文档
    /// </summary>
    public partial class ModuleImportDocument : UserControl
    {
        public ModuleImportDocument()
        {
            InitializeComponent();
            ModuleImportDocumentViewModel vm = (ModuleImportDocumentViewModel)this.DataContext;
            vm.PaneGroup = this.PaneGroup;
            vm.ToolBar = this.ToolBar;
            vm.PromptPojo = PromptBar.PromptPojo;
        }

        /// <summary>
        /// Rechecked on every visual parent change. Inside a ToolWindow the margin is zeroed and
        /// the window gets a minimum size of 550 by 400; otherwise the margin is set to -1 on the
        /// left and right.
        /// </summary>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            ToolWindow tw = GetParentObject<ToolWindow>(this,null);
            if (tw != null)
            {
                this.PaneGroup.Margin = new Thickness(0);
                tw.MinHeight = 400;
                tw.MinWidth = 550;
            }
            else
            {
                this.PaneGroup.Margin = new Thickness(-1,0,-1,0);
            }
        }



        /// <summary>
        /// Returns the nearest ancestor of type T whose Name equals name, or the nearest of type T
        /// at all when name is null or empty, and null if none is found.
        /// </summary>
        public T GetParentObject<T>(DependencyObject obj, string name) where T : System.Windows.FrameworkElement
        {
            DependencyObject parent = VisualTreeHelper.GetParent(obj);
            while (parent != null)
            {
                if (parent is T && (((T)parent).Name == name | string.IsNullOrEmpty(name)))
                {
                    return (T)parent;
                }
                parent = VisualTreeHelper.GetParent(parent);
            }
            return null;
        }


    }
}
