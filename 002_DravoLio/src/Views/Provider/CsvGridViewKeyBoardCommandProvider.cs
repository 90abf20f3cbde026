/*
 * Changes the Delete key behaviour of a Telerik grid bound to DataRowView rows. Instead of running
 * the grid's default commands, Delete blanks every selected cell outside the first grid column by
 * writing empty strings into the row, and returns no commands. The dataChangedBefore callback runs
 * once before the edits and dataChanged runs once after them. Neither callback runs when nothing
 * is selected or only first-column cells are selected. Every key other than Delete keeps the base
 * provider's commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Controls.GridView;

namespace DravoLio.Views.Provider
{
    public class CsvGridViewKeyBoardCommandProvider : DefaultKeyboardCommandProvider
    {
        private GridViewDataControl parentGrid;
        private DefaultKeyboardCommandProvider defaultKeyboardProvider;
        private CsvGridViewKeyBoardCommandProvider customKeyboardProvider;
        private Action _dataChangedBefore;
        private Action _dataChanged;

        public CsvGridViewKeyBoardCommandProvider(GridViewDataControl grid, Action dataChangedBefore, Action dataChanged) : base(grid)
        {
            this.parentGrid = grid;
            _dataChangedBefore = dataChangedBefore;
            _dataChanged = dataChanged;
        }

        public override IEnumerable<ICommand> ProvideCommandsForKey(Key key)
        {
            List<ICommand> customCommands = base.ProvideCommandsForKey(key).ToList();
            if (key == Key.Delete)
            {
                // The base commands for Delete are discarded, so the grid performs none of its
                // default Delete actions.
                customCommands.Clear();

                if (parentGrid.SelectedCells.Count == 0) return customCommands;

                bool hasEditableCell = false;
                foreach (var cell in parentGrid.SelectedCells)
                {
                    // The first grid column is never cleared. If every selected cell is in that
                    // column, the method returns early without invoking either callback.
                    if (parentGrid.Columns.IndexOf(cell.Column) != 0)
                    {
                        hasEditableCell = true;
                        break;
                    }
                }

                if (!hasEditableCell) return customCommands;

                if (_dataChangedBefore != null)
                {
                    _dataChangedBefore.Invoke();
                }

                foreach (var cell in parentGrid.SelectedCells)
                {
                    int columnIndex = parentGrid.Columns.IndexOf(cell.Column);
                    // Grid column n maps to row column n-1. For example, a selected cell in grid
                    // column 3 gets row[2] = "". Cell items are cast directly to DataRowView.
                    if (columnIndex != 0)
                    {
                        ((System.Data.DataRowView)cell.Item)[columnIndex - 1] = "";
                    }
                }

                if (_dataChanged != null)
                {
                    _dataChanged.Invoke();
                }
            }

            // For Delete the list is always empty; for any other key it holds the base commands
            // unchanged.
            return customCommands;
        }
    }
}
