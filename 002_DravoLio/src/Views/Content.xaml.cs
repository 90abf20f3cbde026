/*
 * Sizes the main docking layout from the screen's work area, registers four group areas with the
 * ContentViewModel along with their container names and starting size states, and passes the
 * docking control's height to the size manager on every resize.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DravoLio.ViewModels;

namespace DravoLio.Views
{
    /// <summary>
    /// A custom WPF UserControl. 
    /// 这个类是布局，主界面。
    /// </summary>
    public partial class Content : UserControl
    {
        public Content()
        {
            // Runs first because it creates the named panes used below; the cast further down also
            // needs the DataContext to already be a ContentViewModel.
            InitializeComponent();

            double width = SystemParameters.WorkArea.Width;

            // Both values are fractions of the work-area width, truncated to int. For example, a
            // width of 1920 gives 384 and 768.
            int leftContainerWidth = (int)(width * 0.2);
            int centerRightContainerWidth = (int)(width * 0.4);

            this.LeftContainer.SetValue(Telerik.Windows.Controls.DockingPanel.InitialSizeProperty, new Size(leftContainerWidth, 200));
            this.CenterRightContainer.SetValue(Telerik.Windows.Controls.DockingPanel.InitialSizeProperty, new Size(centerRightContainerWidth, 200));

            // For a work-area height of 1040 this is (1040 - 121) * 0.5 = 459.5, truncated to 459.
            int other = (int)((SystemParameters.WorkArea.Height - 121) * 0.5);
            this.EditorGroupArea.SetValue(Telerik.Windows.Controls.DockingPanel.InitialSizeProperty, new Size(200, other));
            this.InputGroupArea.SetValue(Telerik.Windows.Controls.DockingPanel.InitialSizeProperty, new Size(200, other));

            // This is a direct cast, so a DataContext of any other type throws
            // InvalidCastException.
            ContentViewModel vm = (ContentViewModel)(this.DataContext);

            // The two center-right areas start at Min and Max. The two center-left areas start at
            // Normal.
            vm.CreateWorkAreaSizeInfoAndBindingControl(this.InputGroupArea, "InputGroupArea", "CenterRightContainer", Managers.WorkAreaSizeState.Min);
            vm.CreateWorkAreaSizeInfoAndBindingControl(this.OutputGroupArea, "OutputGroupArea", "CenterRightContainer", Managers.WorkAreaSizeState.Max);

            vm.CreateWorkAreaSizeInfoAndBindingControl(this.EditorGroupArea, "EditorGroupArea", "CenterLeftContainer", Managers.WorkAreaSizeState.Normal);
            vm.CreateWorkAreaSizeInfoAndBindingControl(this.ControlGroupArea, "ControlGroupArea", "CenterLeftContainer", Managers.WorkAreaSizeState.Normal);

            this.SizeChanged += Content_SizeChanged;
        }

        /// <summary>
        /// Recomputes the height limit from the docking control's current ActualHeight. If the
        /// DataContext is not a ContentViewModel, the as-cast yields null and this line throws.
        /// </summary>
        private void Content_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            (this.DataContext as ContentViewModel).DocumentDispatcher.SizeManager.ResetLimitedHeight(this.ContentDocking.ActualHeight);
        }
    }
}
