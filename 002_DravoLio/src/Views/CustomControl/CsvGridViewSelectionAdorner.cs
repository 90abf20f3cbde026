/*
 * Draws a lightly shaded rectangle with a colored border over the bounding box of a set of
 * RadGridView cells, plus a small marker at its bottom-right corner. The cells are those given to
 * UpdateCurrentCells, or the grid's SelectedCells while none are given. Each render maps the cells
 * to row indexes and column display indexes, looks up the visual cells at the two extreme corners
 * and translates their corners into grid coordinates.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace DravoLio.Views.CustomControl
{
    public class CsvGridViewSelectionAdorner : Adorner
    {
        private readonly RadGridView datagrid;
        private IList<GridViewCellInfo> currentCells;
        /// <summary>
        /// Alpha 30 out of 255 on black, so the fill only slightly darkens the cells under it.
        /// </summary>
        private readonly SolidColorBrush backgroundBrush = new SolidColorBrush(Color.FromArgb(30, 0, 0, 0));
        private Pen pen = new Pen(new SolidColorBrush(Colors.Red), 3);
        private readonly Dictionary<GridViewCellInfo, int[]> cellInfoToTableRowAndColumn = new Dictionary<GridViewCellInfo, int[]>();

        public CsvGridViewSelectionAdorner(UIElement adornedElement, Color color) : base(adornedElement)
        {
            // The cast throws InvalidCastException unless the adorned element is a RadGridView.
            this.datagrid = (RadGridView)adornedElement;
            this.pen = new Pen(new SolidColorBrush(color), 3);
            // Keeps the overlay out of hit testing so clicks and drags reach the grid cells
            // beneath it.
            this.IsHitTestVisible = false;
        }

        /// <summary>
        /// Storing cells does not request a redraw; they are used on the next OnRender. Passing
        /// null returns the adorner to drawing the grid's own SelectedCells.
        /// </summary>
        public void UpdateCurrentCells(IList<GridViewCellInfo> cells)
        {
            this.currentCells = cells;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            IList<GridViewCellInfo> cells;
            if (this.currentCells != null)
            {
                cells = this.currentCells;
            }
            else
            {
                cells = this.datagrid.SelectedCells;
            }
            if (cells.Count == 0)
            {
                return;
            }

            var generator = this.datagrid.ItemContainerGenerator;
            // A negative index means the generator gave no position for the row's container; those
            // cells are left out of the row range.
            var rowSequence = cells.Select(c => generator.IndexFromContainer(generator.ContainerFromItem(c.Item))).Where(i => i >= 0).ToList();
            var columnSequence = cells.Select(c => c.Column.DisplayIndex);
            if (!rowSequence.Any())
            {
                return;
            }
            // Example: cells spanning rows 2 to 4 and display columns 1 to 3 give the corners (2,
            // 1) and (4, 3).
            var minRow = rowSequence.Min();
            var maxRow = rowSequence.Max();
            var minColumn = columnSequence.Min();
            var maxColumn = columnSequence.Max();

            this.cellInfoToTableRowAndColumn.Clear();
            foreach (var cell in cells)
            {
                var rowIndex = generator.IndexFromContainer(generator.ContainerFromItem(cell.Item));
                if (rowIndex < 0)
                {
                    continue;
                }
                var columnIndex = cell.Column.DisplayIndex;
                // The map is rebuilt on every render, so it holds only the current selection.
                this.cellInfoToTableRowAndColumn[cell] = new[] { rowIndex, columnIndex };
            }
            // The key is null if no selected cell lies at the min-row/min-column corner, for example
            // an L-shaped selection whose top-left corner is not selected; drawing is then skipped.
            var minRowMinCol = this.cellInfoToTableRowAndColumn.FirstOrDefault(c => c.Value[0] == minRow && c.Value[1] == minColumn).Key;
            var maxRowMaxCol = this.cellInfoToTableRowAndColumn.FirstOrDefault(c => c.Value[0] == maxRow && c.Value[1] == maxColumn).Key;
            if (minRowMinCol == null || maxRowMaxCol == null)
            {
                return;
            }
            // Either lookup is null when the row has no GridViewRow container or no cell in it has
            // the same column.
            var topLeftCell = this.GetDataGridCell(minRowMinCol);
            var bottomRightCell = this.GetDataGridCell(maxRowMaxCol);
            if (topLeftCell == null || bottomRightCell == null)
            {
                return;
            }

            var topLeft = topLeftCell.TranslatePoint(new Point(0, 0), this.datagrid);
            var bottomRight = bottomRightCell.TranslatePoint(new Point(bottomRightCell.RenderSize.Width - 0, bottomRightCell.RenderSize.Height - 0), this.datagrid);

            drawingContext.DrawRectangle(this.backgroundBrush, this.pen, new Rect(topLeft, bottomRight));



            // 绘制活动单元格的圆点
            Rect point = new Rect(new Point(bottomRight.X - 6, bottomRight.Y - 6), bottomRight);
            // The marker is a 6-by-6 square with a white outline, topped by a 2-by-2 square in a
            // fixed red 4-wide pen, both ending at the bottom-right corner; it does not use the
            // constructor's color.
            var rectPen = new Pen(new SolidColorBrush(Colors.White), 2);

            Rect point2 = new Rect(new Point(bottomRight.X - 2, bottomRight.Y - 2), bottomRight);
            var rectPen2 = new Pen(new SolidColorBrush(Colors.Red), 4);

            drawingContext.DrawRectangle(this.backgroundBrush, rectPen, point);
            drawingContext.DrawRectangle(this.backgroundBrush, rectPen2, point2);
        }

        /// <summary>
        /// Finds the row container for the cell's item, then scans its cells for the one whose
        /// Column is the same column object; returns null if either step finds nothing.
        /// </summary>
        private GridViewCell GetDataGridCell(GridViewCellInfo cellInfo)
        {
            var row = this.datagrid.ItemContainerGenerator.ContainerFromItem(cellInfo.Item) as GridViewRow;

            if (row == null)
            {
                return null;
            }

            foreach (GridViewCell cell in row.Cells)
            {
                if (cell.Column == cellInfo.Column)
                {
                    return cell;
                }
            }

            return null;
        }
    }
}
