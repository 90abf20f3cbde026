/*
 * Wraps a Telerik RadGridView bound to the view model's GridTableView and reports edits through
 * two bubbling routed events. DataViewChangedBefore is raised before a delete, paste, cell edit or
 * keyboard command changes the data, and DataViewChanged is raised after it. The constructor
 * subscribes vm.AddHistroy to DataViewChangedBefore, so each of these changes first records
 * history, which Undo and Redo then use through the view model. Grid column 0 is an added index
 * column, so a grid column index minus one gives the DataRowView column. Loading and saving go
 * through the view model, using the CsvFilePath and Seperator properties.
 */
using DravoLio.ViewModels;
using DravoLio.Views.CustomControl;
using DravoLio.Views.Provider;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Telerik.Windows.Controls.GridView;

namespace DravoLio.Views
{
    /// <summary>
    /// CsvGridView.xaml 的交互逻辑
    /// </summary>
    public partial class CsvGridView : UserControl
    {
        private CsvGridViewViewModel vm;

        public Telerik.Windows.Controls.RadGridView GridView
        {
            get { return this.gridView; }
        }


        public DataTable Data
        {
            get { return vm.GridTableView.Table; }
        }
        private Stack<DataTable> dataTables=new Stack<DataTable>();
      
        public CsvGridView()
        {
            InitializeComponent();
            // The cast throws unless DataContext is already a CsvGridViewViewModel when
            // InitializeComponent returns.
            vm = (CsvGridViewViewModel)DataContext;
            vm.GridView = gridView;

            // Inserting the index column at position 0 shifts every data column right by one,
            // which is why the handlers below subtract 1 from a grid column index.
            IndexColumnOfGridView col = new IndexColumnOfGridView();
            col.ColumnGroupName = "#";
            this.gridView.Columns.Insert(0, col);
            // The first callback runs before a keyboard command alters data and the second runs
            // after it, so keyboard edits raise the same pair of events as clipboard and delete
            // actions.
            gridView.KeyboardCommandProvider = new CsvGridViewKeyBoardCommandProvider(gridView, () =>
           {
               DataViewChangedBeforeHandler(vm.GridTableView);
           }, () =>
            {
                DataViewChangedHandler(vm.GridTableView);
            });
            ManageEvent();
            DataViewChangedBefore += (object sender, RoutedEventArgs e) =>
            {
                vm.AddHistroy();
            };
        }
        private void ManageEvent()
        {
            // Shared by the Copying and Copied handlers: cells of the index column are taken out
            // of the selection so their numbers are not copied, then put back once copying is
            // done.
            List<Telerik.Windows.Controls.GridViewCellInfo> toDelete = new List<Telerik.Windows.Controls.GridViewCellInfo>();
            this.gridView.Copying += (object sender, Telerik.Windows.Controls.GridViewClipboardEventArgs e) =>
            {
                toDelete.Clear();
                foreach (Telerik.Windows.Controls.GridViewCellInfo item in this.gridView.SelectedCells)
                {
                    if (this.gridView.Columns.IndexOf(item.Column) == 0)
                    {
                        toDelete.Add(item);
                    }
                }
                foreach (Telerik.Windows.Controls.GridViewCellInfo item in toDelete)
                {
                    this.gridView.SelectedCells.Remove(item);
                }
            };

            this.gridView.Copied += (object sender, Telerik.Windows.RadRoutedEventArgs e) =>
            {
                foreach (Telerik.Windows.Controls.GridViewCellInfo item in toDelete)
                {
                    this.gridView.SelectedCells.Add(item);
                }
            };

            this.gridView.Deleting += (object sender, Telerik.Windows.Controls.GridViewDeletingEventArgs e) =>
            {
                DataViewChangedBeforeHandler(vm.GridTableView);
            };

            this.gridView.Pasting += (object sender, Telerik.Windows.Controls.GridViewClipboardEventArgs e) =>
            {
                DataViewChangedBeforeHandler(vm.GridTableView);
            };

            this.gridView.CellEditEnded += (object sender, Telerik.Windows.Controls.GridViewCellEditEndedEventArgs e) =>
            {
                // By the time this fires the new value is already stored; the edited cell's old
                // value is written back first so the history entry taken next holds the pre-edit table.
                if (e.OldData != e.NewData)
                {
                    // Only the cell that was actually edited gets its old value back; other
                    // selected cells still hold their own values.
                    foreach (Telerik.Windows.Controls.GridViewCellInfo item in this.gridView.SelectedCells)
                    {
                        if (item.Column != e.Cell.Column || item.Item != e.Cell.ParentRow.Item)
                        {
                            continue;
                        }
                        int index = this.gridView.Columns.IndexOf(item.Column) - 1;
                        ((DataRowView)item.Item)[index] = e.OldData;
                    }
                    // The history snapshot is taken here, between restoring the old value and
                    // spreading the new one.
                    DataViewChangedBeforeHandler(vm.GridTableView);
                    // The new value is then written to every selected cell, so editing one cell of
                    // a three-cell selection sets all three to that value.
                    foreach (Telerik.Windows.Controls.GridViewCellInfo item in this.gridView.SelectedCells)
                    {
                        int index = this.gridView.Columns.IndexOf(item.Column) - 1;
                        ((DataRowView)item.Item)[index] = e.NewData;
                    }
                    DataViewChangedHandler(vm.GridTableView);
                }
            };

            this.gridView.Pasted += (object sender, Telerik.Windows.RadRoutedEventArgs e) =>
            {
                String data = Clipboard.GetData(DataFormats.Text).ToString();
                // IndexOf equal to LastIndexOf means the clipboard text holds at most one newline,
                // so it is a single line. For example, "abc\r\n" pasted over four selected cells
                // sets each of them to "abc" with the line break removed. Multi-line text is left
                // to the grid's own paste.
                if (this.gridView.SelectedCells.Count > 1 && data.IndexOf('\n') == data.LastIndexOf('\n'))
                {
                    foreach (Telerik.Windows.Controls.GridViewCellInfo item in this.gridView.SelectedCells)
                    {
                        int index = this.gridView.Columns.IndexOf(item.Column) - 1;
                        // Negative only for the index column, which is never written.
                        if (index < 0)
                        {
                            continue;
                        }
                        ((DataRowView)item.Item)[index] = data.Replace("\r", "").Replace("\n", "");
                    }
                }
                // Raised after every paste, whether or not the single value was spread over the
                // selection.
                DataViewChangedHandler(vm.GridTableView);
            };

            this.gridView.Deleted += (object sender, Telerik.Windows.Controls.GridViewDeletedEventArgs e) =>
            {
                DataViewChangedHandler(vm.GridTableView);
            };
        }
        /// <summary>
        /// Assigns null and then the same view back, so the property goes through two real changes
        /// instead of being set to its current value.
        /// </summary>
        private void RefreshGridView()
        {
            DataView dataView = vm.GridTableView;
            vm.GridTableView = null;
            vm.GridTableView = dataView;
        }



        public static DependencyProperty CsvFilePathProperty = DependencyProperty.Register("CsvFilePath",typeof(string),typeof(CsvGridView)); 
        /// <summary>
        /// The separator defaults to a comma and is passed to the view model when saving.
        /// </summary>
        public static DependencyProperty SeperatorProperty = DependencyProperty.Register("Seperator", typeof(char), typeof(CsvGridView),new PropertyMetadata(','));
        public void Undo()
        {
            vm.UndoHandler();
        }
        public void Redo()
        {
            vm.RedoHandler();
        }
        public void Copy()
        {
            vm.CopyHandler();
        }
        public void Cut()
        {
            vm.CutHandler();
        }
        public void Paste()
        {
            vm.PasteHandler();
        }

        /// <summary>
        /// Toggles filtering. Turning it off also clears the descriptors, so no filter stays
        /// applied while it can no longer be seen or changed.
        /// </summary>
        public void Filter()
        {
            this.gridView.IsFilteringAllowed = !this.gridView.IsFilteringAllowed;
            if (!this.gridView.IsFilteringAllowed)
            {
                this.gridView.FilterDescriptors.Clear();
            }
        }

        public string CsvFilePath
        {
            get { return (string)GetValue(CsvFilePathProperty); }
            set { SetValue(CsvFilePathProperty, value); }
        }

        public char Seperator
        {
            get { return (char)GetValue(SeperatorProperty); }
            set { SetValue(SeperatorProperty, value); }
        }

        /// <summary>
        /// Both events bubble, so a containing element can handle them; the DataView is passed as
        /// the event's source.
        /// </summary>
        public static readonly RoutedEvent DataViewChangedEvent = EventManager.RegisterRoutedEvent("DataViewChangedEvent",
       RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(CsvGridView));

        public event RoutedEventHandler DataViewChanged
        {
            add { AddHandler(DataViewChangedEvent, value); }
            remove { RemoveHandler(DataViewChangedEvent, value); }
        }

        public static readonly RoutedEvent DataViewChangedBeforeEvent = EventManager.RegisterRoutedEvent("DataViewChangedBeforeEvent",
      RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(CsvGridView));

        public event RoutedEventHandler DataViewChangedBefore
        {
            add { AddHandler(DataViewChangedBeforeEvent, value); }
            remove { RemoveHandler(DataViewChangedBeforeEvent, value); }
        }


        private void DataViewChangedHandler(DataView dataView)
        {
            RoutedEventArgs arg = new RoutedEventArgs(DataViewChangedEvent, dataView);
            RaiseEvent(arg);
        }
        private void DataViewChangedBeforeHandler(DataView dataView)
        {
            RoutedEventArgs arg = new RoutedEventArgs(DataViewChangedBeforeEvent, dataView);
            RaiseEvent(arg);
        }
        public bool LoadCsvfile()
        {
            return vm.LoadCsvfile(CsvFilePath);
        }
        public bool SaveCsvFile()
        {
            // Commits a cell that is still in edit mode first, so its pending value is included in
            // the saved file.
            this.gridView.CommitEdit();
            return vm.SaveCsvFile(CsvFilePath,Seperator);
        }

        private void RadContextMenu_Loaded(object sender, RoutedEventArgs e)
        {
            // Enabled only when at least one cell is selected, checked each time the menu raises
            // Loaded.
            var cm = sender as Telerik.Windows.Controls.RadContextMenu;
            if (this.gridView.SelectedCells.Count > 0)
            {
                cm.IsEnabled = true;
            }
            else
            {
                cm.IsEnabled = false;
            }
        }

    }
}
