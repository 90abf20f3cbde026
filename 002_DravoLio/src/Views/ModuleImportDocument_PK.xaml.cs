/*
 * Wires the two CSV grid controls of the import view to its view model and resizes each grid when
 * its data loads. The constructor reads the view model from the DataContext that XAML set up,
 * hooks one shared DataLoaded handler to both inner grids, and then hands the grid controls to the
 * view model.
 */
using DravoLio.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace DravoLio.Views
{
    /// <summary>
    /// ModuleImportDocument_PK.xaml の相互作用ロジック
    /// </summary>
    public partial class ModuleImportDocument_PK : UserControl
    {
        public ModuleImportDocument_PK()
        {
            InitializeComponent();

            // The DataContext must already hold this view model type once InitializeComponent
            // returns, or the cast fails.
            ModuleImportDocument_PKViewModel viewModel = (ModuleImportDocument_PKViewModel)this.DataContext;

            InitialCsvGridView.gridView.DataLoaded += GridView_DataLoaded;
            DoseCsvGridView.gridView.DataLoaded += GridView_DataLoaded;

            // グリッドを引き渡す
            viewModel.DoseCsvGridView = DoseCsvGridView;
            viewModel.InitialCsvGridView = InitialCsvGridView;
        }

        // グリッドの幅を合わせる
        private void GridView_DataLoaded(object sender, EventArgs e)
        {
            // The new width is the sum of the column widths plus 24; for example, columns of 100
            // and 150 give 274.
            double sumWidth = 0;
            RadGridView gridView = (RadGridView)sender;
            foreach (var value in gridView.Columns)
            {
                sumWidth += value.Width.DisplayValue;
            }
            gridView.Width = sumWidth + 24;

            // A horizontal scrollbar is allowed only when the computed width exceeds MaxWidth.
            if (gridView.Width <= gridView.MaxWidth)
            {
                gridView.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Hidden);
            }
            else
            {
                gridView.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
            }
        }
    }
}
