/*
 * A Telerik grid column that shows a 1-based row number taken from the row's position in the
 * underlying DataTable. It sets a "#" header, builds or reuses a TextBlock per cell, and refreshes
 * when rows are removed from the grid's items.
 */
using System;
using System.Collections.Generic;
using Telerik.Windows.Controls.GridView;
using System.Windows.Controls;
using static Telerik.Windows.Controls.VisualStudio2013Palette;
using System.Windows.Media;
using System.Windows;
using System.ComponentModel;
using System.Collections.Specialized;

namespace DravoLio.Views.CustomControl
{
    public class IndexColumnOfGridView : Telerik.Windows.Controls.GridViewColumn
    {
        public IndexColumnOfGridView()
        {
            TextBlock headerText = new TextBlock();
            headerText.Text = "#";
            headerText.Foreground = new SolidColorBrush(Palette.BasicColor);
            this.Header = headerText;
        }

        public override FrameworkElement CreateCellElement(GridViewCell cell, object dataItem)
        {
            // Reuses the cell's existing TextBlock when there is one, otherwise creates one.
            TextBlock cellText = cell.Content as TextBlock;
            if (cellText == null)
            {
                cellText = new TextBlock();
            }

            cellText.Foreground = new SolidColorBrush(Palette.StrongColor);

            if (dataItem != null)
            {
                // Requires DataRowView items over a DataView ItemsSource. The number comes from
                // the table, not the view: a row stored third in the table shows "3" even if
                // sorting puts it first.
                System.Data.DataRow item = (dataItem as System.Data.DataRowView).Row;
                int rowIndex = (this.DataControl.ItemsSource as System.Data.DataView).Table.Rows.IndexOf(item);
                cellText.Text = string.Format("{0}", (rowIndex + 1));
            }
            else
            {
                // For a null item, IndexOf returns -1 if Items holds no null, so the cell shows
                // "0".
                cellText.Text = string.Format("{0}", (this.DataControl.Items.IndexOf(dataItem) + 1));
            }

            return cellText;
        }

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);

            // Each time DataControl changes, a handler is added that refreshes the column on any
            // Remove, so cells are rebuilt with current positions.
            if (args.PropertyName == "DataControl" && this.DataControl != null && this.DataControl.Items != null)
            {
                this.DataControl.Items.CollectionChanged += (s, e) =>
                {
                    if (e.Action == NotifyCollectionChangedAction.Remove)
                    {
                        this.Refresh();
                    }
                };
            }
        }
    }
}
