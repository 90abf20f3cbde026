// Stands in here for Telerik UI for WPF (grid view); written for this code base, not the maker's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    /// <summary>Identifies one cell by its data item and column.</summary>
    public class GridViewCellInfo
    {
        /// <summary>
        /// Imitates Telerik's grid view on top of WPF's DataGrid. Each GridViewColumn wraps its
        /// cell content in a GridViewCell. The control mirrors DataGrid's selected cells into an
        /// ObservableCollection of GridViewCellInfo, and a flag keeps a change on one side from
        /// being echoed back. Copy, paste, delete and cell edits raise the Telerik-style events
        /// around the DataGrid's own handling, and CellEditEnded is posted at Background priority
        /// so that it reads the committed value. When a KeyboardCommandProvider is set and no
        /// TextBox in the grid has focus, Delete, F2 and Escape run the commands that provider
        /// supplies. Telerik's RadGridView derives from its own base classes, not from WPF's
        /// DataGrid, so inherited DataGrid members and behaviour seen here are not part of the real
        /// control.
        /// </summary>
        public GridViewCellInfo(object item, GridViewColumn column)
        {
            Item = item;
            Column = column;
        }

        public object Item { get; }
        public GridViewColumn Column { get; }

        public override bool Equals(object obj) =>
            obj is GridViewCellInfo other && Equals(other.Item, Item) && ReferenceEquals(other.Column, Column);

        public override int GetHashCode() => (Item?.GetHashCode() ?? 0) ^ (Column?.GetHashCode() ?? 0);
    }

    /// <summary>
    /// Grid column. Cells are GridViewCell elements whose content comes from CreateCellElement /
    /// CreateCellEditElement, so derived columns only override those.
    /// </summary>
    public class GridViewColumn : DataGridColumn, INotifyPropertyChanged
    {
        private GridViewDataControl dataControl;

        /// <summary>The grid that holds this column.</summary>
        public GridViewDataControl DataControl
        {
            get { return dataControl; }
            internal set
            {
                if (ReferenceEquals(dataControl, value)) return;
                dataControl = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DataControl)));
            }
        }

        public string ColumnGroupName { get; set; }

        public string UniqueName { get; set; }


        public virtual FrameworkElement CreateCellElement(GridViewCell cell, object dataItem)
        {
            return new TextBlock { Text = dataItem?.ToString() ?? string.Empty };
        }

        public virtual FrameworkElement CreateCellEditElement(GridViewCell cell, object dataItem)
        {
            return CreateCellElement(cell, dataItem);
        }

        /// <summary>Value shown by this column for an item (used for copy and edit events).</summary>
        public virtual object GetValueForItem(object item) => null;

        /// <summary>Stores a value for an item (used by paste); returns false when not possible.</summary>
        public virtual bool SetValueForItem(object item, object value) => false;

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            var host = new GridViewCell(this, dataItem);
            host.Content = CreateCellElement(host, dataItem);
            return host;
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            var host = new GridViewCell(this, dataItem) { IsInEditMode = true };
            host.Content = CreateCellEditElement(host, dataItem);
            return host;
        }

        protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            var box = (editingElement as GridViewCell)?.Content as TextBox;
            if (box != null)
            {
                box.Focus();
                box.SelectAll();
            }
            return base.PrepareCellForEdit(editingElement, editingEventArgs);
        }

        /// <summary>Rebuilds the cells of the grid.</summary>
        public void Refresh()
        {
            (DataControl as ItemsControl)?.Items.Refresh();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);
        }
    }

    /// <summary>Column bound to a member of the item (DataMemberBinding); shows a TextBlock, edits in a TextBox.</summary>
    public class GridViewDataColumn : GridViewColumn
    {
        public Binding DataMemberBinding { get; set; }

        private Binding Copy(UpdateSourceTrigger trigger)
        {
            var source = DataMemberBinding ?? new Binding();
            return new Binding
            {
                Path = source.Path,
                Converter = source.Converter,
                ConverterParameter = source.ConverterParameter,
                StringFormat = source.StringFormat,
                Mode = IsReadOnly ? BindingMode.OneWay : BindingMode.TwoWay,
                UpdateSourceTrigger = trigger,
            };
        }

        public override FrameworkElement CreateCellElement(GridViewCell cell, object dataItem)
        {
            var text = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(3, 0, 3, 0) };
            text.SetBinding(TextBlock.TextProperty, Copy(UpdateSourceTrigger.Default));
            return text;
        }

        public override FrameworkElement CreateCellEditElement(GridViewCell cell, object dataItem)
        {
            var box = new TextBox { BorderThickness = new Thickness(0), Padding = new Thickness(0) };
            box.SetBinding(TextBox.TextProperty, Copy(UpdateSourceTrigger.Explicit));
            return box;
        }

        protected override bool CommitCellEdit(FrameworkElement editingElement)
        {
            var box = (editingElement as GridViewCell)?.Content as TextBox;
            BindingOperations.GetBindingExpression(box ?? (DependencyObject)editingElement, TextBox.TextProperty)?.UpdateSource();
            return base.CommitCellEdit(editingElement);
        }

        private string MemberPath => DataMemberBinding?.Path?.Path;

        public override object GetValueForItem(object item)
        {
            var path = MemberPath;
            if (item == null || string.IsNullOrEmpty(path)) return item;
            if (item is DataRowView row) return row.Row.Table.Columns.Contains(path) ? row[path] : null;
            var property = TypeDescriptor.GetProperties(item)[path];
            return property?.GetValue(item);
        }

        public override bool SetValueForItem(object item, object value)
        {
            var path = MemberPath;
            if (item == null || string.IsNullOrEmpty(path) || IsReadOnly) return false;
            if (item is DataRowView row)
            {
                if (!row.Row.Table.Columns.Contains(path)) return false;
                row[path] = value ?? DBNull.Value;
                return true;
            }
            var property = TypeDescriptor.GetProperties(item)[path];
            if (property == null || property.IsReadOnly) return false;
            var converter = property.Converter;
            property.SetValue(item, value == null || property.PropertyType.IsInstanceOfType(value) ? value : converter.ConvertFrom(value));
            return true;
        }
    }

    /// <summary>Arguments of Copying/Pasting; Cancel stops the operation.</summary>
    public class GridViewClipboardEventArgs : RadRoutedEventArgs
    {
        public bool Cancel { get; set; }
    }

    public class GridViewDeletingEventArgs : RadRoutedEventArgs
    {
        public GridViewDeletingEventArgs(IEnumerable<object> items)
        {
            Items = items.ToList();
        }

        public IEnumerable<object> Items { get; }
        public bool Cancel { get; set; }
    }

    public class GridViewDeletedEventArgs : RadRoutedEventArgs
    {
        public GridViewDeletedEventArgs(IEnumerable<object> items)
        {
            Items = items.ToList();
        }

        public IEnumerable<object> Items { get; }
    }

    public enum GridViewEditAction { Commit, Cancel }

    public class GridViewCellEditEndedEventArgs : RadRoutedEventArgs
    {
        public GridViewCell Cell { get; set; }
        public object OldData { get; set; }
        public object NewData { get; set; }
        public GridViewEditAction EditAction { get; set; }
    }

    /// <summary>Selection change arguments with the grid as OriginalSource.</summary>
    public class SelectionChangeEventArgs : SelectionChangedEventArgs
    {
        public SelectionChangeEventArgs(RoutedEvent id, IList removedItems, IList addedItems) : base(id, removedItems, addedItems)
        {
        }
    }

    /// <summary>Commands handled by RadGridView.</summary>
    public static class RadGridViewCommands
    {
        public static ICommand Copy { get; } = new RoutedUICommand("Copy", "Copy", typeof(RadGridViewCommands));
        public static ICommand Paste { get; } = new RoutedUICommand("Paste", "Paste", typeof(RadGridViewCommands));
        public static ICommand Delete { get; } = new RoutedUICommand("Delete", "Delete", typeof(RadGridViewCommands));
        public static ICommand BeginEdit { get; } = new RoutedUICommand("BeginEdit", "BeginEdit", typeof(RadGridViewCommands));
        public static ICommand CommitEdit { get; } = new RoutedUICommand("CommitEdit", "CommitEdit", typeof(RadGridViewCommands));
        public static ICommand CancelCellEdit { get; } = new RoutedUICommand("CancelCellEdit", "CancelCellEdit", typeof(RadGridViewCommands));
    }

    public class RadGridView : Telerik.Windows.Controls.GridView.GridViewDataControl
    {
    }
}

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Data grid on WPF's DataGrid: columns are GridViewColumns, cells are reported as
    /// GridViewCellInfo, and copy/paste/delete/edit raise the Telerik-style events.
    /// </summary>
    public class GridViewDataControl : DataGrid
    {
        private readonly ObservableCollection<GridViewCellInfo> selectedCells = new ObservableCollection<GridViewCellInfo>();
        private bool syncingCells;
        private object editOldValue;

        public GridViewDataControl()
        {
            Items = new DataItemCollection(base.Items);
            FilterDescriptors = new FilterDescriptorCollection();
            FilterDescriptors.CollectionChanged += (s, e) => ApplyFilter();
            Columns.CollectionChanged += OnColumnsChanged;
            selectedCells.CollectionChanged += OnSelectedCellsCollectionChanged;
            SelectionUnit = DataGridSelectionUnit.CellOrRowHeader;
            CanUserAddRows = false;

            CommandBindings.Add(new CommandBinding(RadGridViewCommands.Copy, (s, e) => { ExecuteCopy(); e.Handled = true; }));
            CommandBindings.Add(new CommandBinding(RadGridViewCommands.Paste, (s, e) => { ExecutePaste(); e.Handled = true; }, (s, e) => { e.CanExecute = !IsReadOnly; e.Handled = true; }));
            CommandBindings.Add(new CommandBinding(RadGridViewCommands.Delete, (s, e) => { ExecuteDelete(); e.Handled = true; }, (s, e) => { e.CanExecute = !IsReadOnly && CanUserDeleteRows; e.Handled = true; }));
            CommandBindings.Add(new CommandBinding(RadGridViewCommands.BeginEdit, (s, e) => { BeginEdit(); e.Handled = true; }));
            CommandBindings.Add(new CommandBinding(RadGridViewCommands.CommitEdit, (s, e) => { CommitEdit(); e.Handled = true; }));
            CommandBindings.Add(new CommandBinding(RadGridViewCommands.CancelCellEdit, (s, e) => { CancelEdit(); e.Handled = true; }));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, (s, e) => { ExecutePaste(); e.Handled = true; }));
        }

        /// <summary>The items, with a public CollectionChanged.</summary>
        public new DataItemCollection Items { get; }

        /// <summary>Selected cells; adding or removing entries changes the grid's selection.</summary>
        public new ObservableCollection<GridViewCellInfo> SelectedCells => selectedCells;

        public IKeyboardCommandProvider KeyboardCommandProvider { get; set; }

        public bool IsFilteringAllowed { get; set; } = true;


        public FilterDescriptorCollection FilterDescriptors { get; }

        public event EventHandler<GridViewClipboardEventArgs> Copying;
        public event EventHandler<RadRoutedEventArgs> Copied;
        public event EventHandler<GridViewClipboardEventArgs> Pasting;
        public event EventHandler<RadRoutedEventArgs> Pasted;
        public event EventHandler<GridViewDeletingEventArgs> Deleting;
        public event EventHandler<GridViewDeletedEventArgs> Deleted;
        public event EventHandler<GridViewCellEditEndedEventArgs> CellEditEnded;
        public event EventHandler<EventArgs> DataLoaded;

        public GridViewRow GetRowForItem(object item) => ItemContainerGenerator.ContainerFromItem(item) as GridViewRow;

        protected override DependencyObject GetContainerForItemOverride() => new GridViewRow();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is GridViewRow;

        // Auto-generated columns become GridViewDataColumns bound to the same member.
        protected override void OnAutoGeneratingColumn(DataGridAutoGeneratingColumnEventArgs e)
        {
            base.OnAutoGeneratingColumn(e);
            if (e.Cancel || e.Column is GridViewColumn) return;
            var path = (e.Column as DataGridBoundColumn)?.Binding is Binding b && b.Path != null ? b.Path.Path : e.PropertyName;
            e.Column = new GridViewDataColumn
            {
                Header = e.Column.Header,
                SortMemberPath = e.Column.SortMemberPath,
                IsReadOnly = e.Column.IsReadOnly,
                UniqueName = e.PropertyName,
                DataMemberBinding = new Binding(path),
            };
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => DataLoaded?.Invoke(this, EventArgs.Empty)));
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e is SelectionChangeEventArgs ? e
                : new SelectionChangeEventArgs(e.RoutedEvent, e.RemovedItems, e.AddedItems) { Source = this });
        }

        private void OnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (var column in e.OldItems.OfType<GridViewColumn>()) column.DataControl = null;
            if (e.NewItems != null)
                foreach (var column in e.NewItems.OfType<GridViewColumn>()) column.DataControl = this;
            if (e.Action == NotifyCollectionChangedAction.Reset)
                foreach (var column in Columns.OfType<GridViewColumn>()) column.DataControl = this;
        }

        // ---- selected cells, kept in step with DataGrid.SelectedCells ----

        protected override void OnSelectedCellsChanged(SelectedCellsChangedEventArgs e)
        {
            base.OnSelectedCellsChanged(e);
            if (syncingCells) return;
            syncingCells = true;
            try
            {
                foreach (var removed in e.RemovedCells)
                    selectedCells.Remove(new GridViewCellInfo(removed.Item, removed.Column as GridViewColumn));
                foreach (var added in e.AddedCells)
                {
                    var info = new GridViewCellInfo(added.Item, added.Column as GridViewColumn);
                    if (!selectedCells.Contains(info)) selectedCells.Add(info);
                }
            }
            finally
            {
                syncingCells = false;
            }
        }

        private void OnSelectedCellsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (syncingCells) return;
            syncingCells = true;
            try
            {
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    base.SelectedCells.Clear();
                    return;
                }
                if (e.OldItems != null)
                    foreach (GridViewCellInfo cell in e.OldItems)
                        base.SelectedCells.Remove(new DataGridCellInfo(cell.Item, cell.Column));
                if (e.NewItems != null)
                    foreach (GridViewCellInfo cell in e.NewItems)
                        if (cell.Column != null) base.SelectedCells.Add(new DataGridCellInfo(cell.Item, cell.Column));
            }
            finally
            {
                syncingCells = false;
            }
        }

        // ---- keyboard ----

        protected override void OnKeyDown(KeyEventArgs e)
        {
            var provider = KeyboardCommandProvider;
            if (provider != null && DefaultKeyboardCommandProvider.HandlesKey(e.Key) && !IsEditingCell())
            {
                foreach (var command in provider.ProvideCommandsForKey(e.Key).ToList())
                {
                    if (command is RoutedCommand routed) { if (routed.CanExecute(null, this)) routed.Execute(null, this); }
                    else if (command.CanExecute(null)) command.Execute(null);
                }
                e.Handled = true;
                return;
            }
            base.OnKeyDown(e);
        }

        private bool IsEditingCell() => Keyboard.FocusedElement is TextBox box && box.ParentOfType<GridViewDataControl>() == this;

        // ---- copy / paste / delete ----

        protected override void OnExecutedCopy(ExecutedRoutedEventArgs args)
        {
            var copying = new GridViewClipboardEventArgs { Source = this };
            Copying?.Invoke(this, copying);
            if (copying.Cancel) return;
            base.OnExecutedCopy(args);
            Copied?.Invoke(this, new RadRoutedEventArgs { Source = this });
        }

        private void ExecuteCopy()
        {
            ApplicationCommands.Copy.Execute(null, this);
        }

        /// <summary>Pastes tab/line separated clipboard text starting at the top-left selected cell.</summary>
        private void ExecutePaste()
        {
            var pasting = new GridViewClipboardEventArgs { Source = this };
            Pasting?.Invoke(this, pasting);
            if (pasting.Cancel) return;
            string text = Clipboard.ContainsText() ? Clipboard.GetText() : null;
            if (string.IsNullOrEmpty(text)) return;

            var items = base.Items.Cast<object>().ToList();
            var columns = Columns.OrderBy(c => c.DisplayIndex).ToList();
            int startRow = 0, startColumn = 0;
            if (selectedCells.Count > 0)
            {
                startRow = selectedCells.Min(c => items.IndexOf(c.Item));
                startColumn = selectedCells.Min(c => columns.IndexOf(c.Column));
            }
            else if (CurrentCell.IsValid)
            {
                startRow = items.IndexOf(CurrentCell.Item);
                startColumn = columns.IndexOf(CurrentCell.Column);
            }
            if (startRow < 0 || startColumn < 0) return;

            var lines = text.Replace("\r\n", "\n").TrimEnd('\n').Split('\n');
            for (int r = 0; r < lines.Length && startRow + r < items.Count; r++)
            {
                var values = lines[r].Split('\t');
                for (int c = 0; c < values.Length && startColumn + c < columns.Count; c++)
                {
                    var column = columns[startColumn + c] as GridViewColumn;
                    if (column == null || column.IsReadOnly) continue;
                    column.SetValueForItem(items[startRow + r], values[c]);
                }
            }
            Pasted?.Invoke(this, new RadRoutedEventArgs { Source = this });
        }

        private void ExecuteDelete()
        {
            var toDelete = SelectedItems.Cast<object>().ToList();
            if (toDelete.Count == 0) return;
            var deleting = new GridViewDeletingEventArgs(toDelete) { Source = this };
            Deleting?.Invoke(this, deleting);
            if (deleting.Cancel) return;
            foreach (var item in toDelete)
            {
                if (item is DataRowView rowView) rowView.Delete();
                else if (ItemsSource is IList list && !list.IsReadOnly && !list.IsFixedSize) list.Remove(item);
            }
            Deleted?.Invoke(this, new GridViewDeletedEventArgs(toDelete) { Source = this });
        }

        // ---- edit events ----

        protected override void OnBeginningEdit(DataGridBeginningEditEventArgs e)
        {
            base.OnBeginningEdit(e);
            editOldValue = (e.Column as GridViewColumn)?.GetValueForItem(e.Row.Item);
        }

        protected override void OnCellEditEnding(DataGridCellEditEndingEventArgs e)
        {
            base.OnCellEditEnding(e);
            if (e.Cancel) return;
            var column = e.Column as GridViewColumn;
            var item = e.Row.Item;
            var oldValue = editOldValue;
            var action = e.EditAction == DataGridEditAction.Commit ? GridViewEditAction.Commit : GridViewEditAction.Cancel;
            // The value is committed after this call returns, so the event is raised afterwards.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                CellEditEnded?.Invoke(this, new GridViewCellEditEndedEventArgs
                {
                    Source = this,
                    Cell = new GridViewCell(column, item) { ParentRow = e.Row as GridViewRow },
                    OldData = oldValue,
                    NewData = action == GridViewEditAction.Commit ? column?.GetValueForItem(item) : oldValue,
                    EditAction = action,
                })));
        }

        // ---- filtering ----

        private void ApplyFilter()
        {
            var view = base.Items;
            if (FilterDescriptors.Count == 0)
            {
                if (view.CanFilter) view.Filter = null;
                return;
            }
            if (view.CanFilter)
                view.Filter = item => FilterDescriptors.All(d => d.SatisfiesFilter(item));
        }
    }

    /// <summary>The element shown in a grid cell; holds the column and data item of the cell.</summary>
    public class GridViewCell : ContentControl
    {
        public GridViewCell()
        {
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            VerticalContentAlignment = VerticalAlignment.Stretch;
            Focusable = false;
        }

        internal GridViewCell(GridViewColumn column, object dataItem) : this()
        {
            Column = column;
            DataItem = dataItem;
        }

        public GridViewColumn Column { get; }
        public object DataItem { get; }
        public bool IsInEditMode { get; internal set; }
        public GridViewRow ParentRow { get; internal set; }
    }

    /// <summary>A grid row (the container of one item).</summary>
    public class GridViewRow : DataGridRow
    {
        /// <summary>The cells of the row that belong to GridViewColumns.</summary>
        public IEnumerable<GridViewCell> Cells => this.ChildrenOfType<GridViewCell>().ToList();

        public GridViewDataControl GridViewDataControl => this.ParentOfType<GridViewDataControl>();
    }

    /// <summary>Items of the grid with a public CollectionChanged event.</summary>
    public class DataItemCollection : IList, INotifyCollectionChanged
    {
        private readonly ItemCollection items;

        internal DataItemCollection(ItemCollection items)
        {
            this.items = items;
            ((INotifyCollectionChanged)items).CollectionChanged += (s, e) => CollectionChanged?.Invoke(this, e);
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count => items.Count;
        public object this[int index] { get => items[index]; set => items[index] = value; }
        public bool IsReadOnly => ((IList)items).IsReadOnly;
        public bool IsFixedSize => ((IList)items).IsFixedSize;
        public bool IsSynchronized => false;
        public object SyncRoot => items;
        public int Add(object value) => items.Add(value);
        public void Clear() => items.Clear();
        public bool Contains(object value) => items.Contains(value);
        public int IndexOf(object value) => items.IndexOf(value);
        public void Insert(int index, object value) => items.Insert(index, value);
        public void Remove(object value) => items.Remove(value);
        public void RemoveAt(int index) => items.RemoveAt(index);
        public void CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);
        public IEnumerator GetEnumerator() => ((IEnumerable)items).GetEnumerator();
        public void Refresh() => items.Refresh();
        public Predicate<object> Filter { get => items.Filter; set => items.Filter = value; }
    }

    /// <summary>Supplies the commands run for a key.</summary>
    public interface IKeyboardCommandProvider
    {
        IEnumerable<ICommand> ProvideCommandsForKey(Key key);
    }

    /// <summary>Default key commands: Delete deletes the selected rows, F2 edits, Escape cancels.</summary>
    public class DefaultKeyboardCommandProvider : IKeyboardCommandProvider
    {
        public DefaultKeyboardCommandProvider(GridViewDataControl grid)
        {
            Grid = grid;
        }

        protected GridViewDataControl Grid { get; }

        internal static bool HandlesKey(Key key) => key == Key.Delete || key == Key.F2 || key == Key.Escape;

        public virtual IEnumerable<ICommand> ProvideCommandsForKey(Key key)
        {
            switch (key)
            {
                case Key.Delete: return new[] { RadGridViewCommands.Delete };
                case Key.F2: return new[] { RadGridViewCommands.BeginEdit };
                case Key.Escape: return new[] { RadGridViewCommands.CancelCellEdit };
                default: return Enumerable.Empty<ICommand>();
            }
        }
    }
}

namespace Telerik.Windows.Data
{
    /// <summary>A filter condition on items.</summary>
    public interface IFilterDescriptor
    {
        bool SatisfiesFilter(object item);
    }

    /// <summary>Filter condition given as a predicate.</summary>
    public class FilterDescriptor<T> : IFilterDescriptor
    {
        public Func<T, bool> FilteringExpression { get; set; }

        public bool SatisfiesFilter(object item) => !(item is T typed) || FilteringExpression == null || FilteringExpression(typed);
    }

    public class FilterDescriptorCollection : ObservableCollection<IFilterDescriptor>
    {
    }
}
