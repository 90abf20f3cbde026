/*
 * Passes its slope and dose CsvGridView controls to the view model and resizes each inner grid to
 * fit its columns whenever data loads. It also keeps the slope graph sized to its panel.
 */
using DravoLio.ViewModels;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Windows;

namespace DravoLio.Views
{
    /// <summary>
    /// ModuleImportDocument_NCA.xaml 的交互逻辑
    /// </summary>
    public partial class ModuleImportDocument_NCA : UserControl
    {
        public ModuleImportDocument_NCA()
        {
            InitializeComponent();
            ModuleImportDocument_NCAViewModel vm = (ModuleImportDocument_NCAViewModel)this.DataContext;
            this.SlopeCsvGridView.gridView.DataLoaded += GridView_DataLoaded;
            this.DoseCsvGridView.gridView.DataLoaded += GridView_DataLoaded;

            vm.SlopeCsvGridView = this.SlopeCsvGridView;
            vm.DoseCsvGridView = this.DoseCsvGridView;
        }

        /// <summary>
        /// The width is the sum of the columns' displayed widths plus 24; for example, three
        /// 100-wide columns give 324. The horizontal scrollbar is hidden when that width fits
        /// within MaxWidth, and set to Auto otherwise.
        /// </summary>
        private void GridView_DataLoaded(object sender, System.EventArgs e)
        {
            double width = 0;
            Telerik.Windows.Controls.RadGridView gridView = (Telerik.Windows.Controls.RadGridView)sender;
            foreach (Telerik.Windows.Controls.GridViewColumn column in gridView.Columns)
            {
                width += column.Width.DisplayValue;
            }
            gridView.Width = width + 24;
            if (gridView.Width <= gridView.MaxWidth)
            {
                    gridView.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty,ScrollBarVisibility.Hidden);
            }
            else
            {
                gridView.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
            }

        }

        /// <summary>
        /// The graph height is the panel height minus 150, truncated to int, and is left unchanged
        /// when that is not positive, as with a 120-high panel; the width always follows the panel.
        /// </summary>
        private void SlopeDockPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            int height = (int)e.NewSize.Height - 150;
            if (height>0)
            {
                this.SlopeGraphBrowser.Height = height;
            }
            this.SlopeGraphBrowser.Width = e.NewSize.Width;
        }
    }



}
