// Stands in here for Telerik UI for WPF (docking); written for this code base, not the maker's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using Telerik.Windows.Controls.Docking;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Imitates the docking controls of Telerik UI for WPF with plain WPF parts. RadDocking places
    /// its split containers around the document host in a DockPanel and rebuilds that panel
    /// whenever Items or DocumentHost change. Split containers lay out children in a UniformGrid of
    /// equal cells, pane groups are tab controls, and panes are tabs. Once the control is
    /// initialised, panes can come from PanesSource through DockingPanesFactory. A pane floats by
    /// moving into its own ToolWindow, and there is no dragging, pinning, auto-hide or resizing
    /// between panes.
    /// </summary>
    public enum DockState { DockedLeft, DockedTop, DockedRight, DockedBottom, FloatingDockable, FloatingOnly }

    /// <summary>An element of the docking layout: a split container or a pane group.</summary>
    public interface ISplitItem
    {
        Control Control { get; }
        RadSplitContainer ParentContainer { get; }
    }

    /// <summary>Attached layout hints of the docking panel.</summary>
    public static class DockingPanel
    {
        public static readonly DependencyProperty InitialSizeProperty = DependencyProperty.RegisterAttached(
            "InitialSize", typeof(Size), typeof(DockingPanel),
            new PropertyMetadata(new Size(double.NaN, double.NaN), OnInitialSizeChanged));

        public static Size GetInitialSize(DependencyObject element) => (Size)element.GetValue(InitialSizeProperty);

        public static void SetInitialSize(DependencyObject element, Size value) => element.SetValue(InitialSizeProperty, value);

        // The initial size becomes the element's width/height inside the docking layout.
        private static void OnInitialSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The hint becomes the element's Width and Height, so the element keeps that size for
            // good; in Telerik it only sets the starting size within the layout.
            if (d is FrameworkElement fe && e.NewValue is Size size)
            {
                if (!double.IsNaN(size.Width) && size.Width > 0) fe.Width = size.Width;
                if (!double.IsNaN(size.Height) && size.Height > 0) fe.Height = size.Height;
            }
        }
    }

    /// <summary>
    /// Docking host. Split containers given as content are docked around the DocumentHost
    /// (by their InitialPosition) in a DockPanel.
    /// </summary>
    [ContentProperty("Items")]
    public class RadDocking : ContentControl
    {
        private readonly DockPanel layout = new DockPanel { LastChildFill = true };
        private readonly ContentControl documentHostPresenter = new ContentControl();

        public RadDocking()
        {
            Items = new ObservableCollection<object>();
            Items.CollectionChanged += (s, e) => RebuildLayout();
            Content = layout;
            RebuildLayout();
        }

        /// <summary>The split containers docked around the document host.</summary>
        public ObservableCollection<object> Items { get; }

        public static readonly DependencyProperty DocumentHostProperty = DependencyProperty.Register(
            "DocumentHost", typeof(object), typeof(RadDocking), new PropertyMetadata(null, (d, e) => ((RadDocking)d).RebuildLayout()));

        public object DocumentHost
        {
            get { return GetValue(DocumentHostProperty); }
            set { SetValue(DocumentHostProperty, value); }
        }

        /// <summary>
        /// Only stored here, and the document host presenter is added either way, unlike Telerik,
        /// where false leaves out the document host.
        /// </summary>
        public bool HasDocumentHost { get; set; } = true;

        private void RebuildLayout()
        {
            layout.Children.Clear();
            documentHostPresenter.Content = null;
            foreach (var item in Items.OfType<UIElement>())
            {
                // FloatingDockable and FloatingOnly fall back to the left edge here, while Telerik
                // opens such containers floating.
                var position = item is RadSplitContainer container ? container.InitialPosition : DockState.DockedLeft;
                Dock dock = position == DockState.DockedRight ? Dock.Right
                    : position == DockState.DockedTop ? Dock.Top
                    : position == DockState.DockedBottom ? Dock.Bottom
                    : Dock.Left;
                DockPanel.SetDock(item, dock);
                layout.Children.Add(item);
            }
            documentHostPresenter.Content = DocumentHost;
            layout.Children.Add(documentHostPresenter);
        }

        /// <summary>All split containers and pane groups, depth first.</summary>
        public IEnumerable<ISplitItem> SplitItems
        {
            get
            {
                var roots = Items.Cast<object>().ToList();
                if (DocumentHost != null) roots.Add(DocumentHost);
                return roots.SelectMany(Flatten).ToList();
            }
        }

        private static IEnumerable<ISplitItem> Flatten(object root)
        {
            if (root is ISplitItem split)
            {
                yield return split;
                if (root is RadSplitContainer container)
                    foreach (var child in container.Items.Cast<object>().SelectMany(Flatten))
                        yield return child;
            }
        }

        /// <summary>All panes of all groups.</summary>
        public IEnumerable<RadPane> Panes => SplitItems.OfType<RadPaneGroup>().SelectMany(g => g.EnumeratePanes()).ToList();

        public RadPane ActivePane { get; private set; }

        // ---- panes from a view model collection ----

        public static readonly DependencyProperty PanesSourceProperty = DependencyProperty.Register(
            "PanesSource", typeof(IEnumerable), typeof(RadDocking), new PropertyMetadata(null, OnPanesSourceChanged));

        public IEnumerable PanesSource
        {
            get { return (IEnumerable)GetValue(PanesSourceProperty); }
            set { SetValue(PanesSourceProperty, value); }
        }

        public DockingPanesFactory DockingPanesFactory { get; set; }

        private DockingPanesFactory Factory => DockingPanesFactory ?? (DockingPanesFactory = new DockingPanesFactory());

        // Panes are placed once the control is initialised (after XAML has set DocumentHost and
        // DockingPanesFactory), and from then on as the source collection changes.
        private static void OnPanesSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var docking = (RadDocking)d;
            if (e.OldValue is INotifyCollectionChanged oldIncc) oldIncc.CollectionChanged -= docking.OnPanesSourceCollectionChanged;
            if (e.NewValue is INotifyCollectionChanged newIncc) newIncc.CollectionChanged += docking.OnPanesSourceCollectionChanged;
            if (!docking.IsInitialized) return;
            if (e.OldValue is IEnumerable oldItems)
                foreach (var pane in oldItems.OfType<RadPane>().ToList()) docking.Factory.RemovePaneInternal(pane);
            docking.AddAllFromSource();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            AddAllFromSource();
        }

        private void AddAllFromSource()
        {
            if (PanesSource == null) return;
            foreach (var item in PanesSource.Cast<object>().ToList()) AddFromSource(item);
        }

        private void AddFromSource(object item)
        {
            var pane = Factory.GetPaneFromItemInternal(this, item);
            if (pane != null && pane.ParentOfType<RadPaneGroup>() == null && !(pane.Parent is RadPaneGroup))
                Factory.AddPaneInternal(this, pane);
        }

        private void OnPanesSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!IsInitialized) return;
            if (e.OldItems != null)
                foreach (var pane in e.OldItems.OfType<RadPane>()) Factory.RemovePaneInternal(pane);
            if (e.NewItems != null)
                foreach (var item in e.NewItems) AddFromSource(item);
            if (e.Action == NotifyCollectionChangedAction.Reset)
                foreach (var pane in Panes.Where(p => !(PanesSource?.Cast<object>().Contains(p) ?? false)).ToList())
                    Factory.RemovePaneInternal(pane);
        }

        // ---- events ----

        public event EventHandler<ActivePangeChangedEventArgs> ActivePaneChanged;
        /// <summary>
        /// These are plain CLR events here, while in Telerik they are routed events, so handlers
        /// attached on ancestors or through EventManager never see them in this stub.
        /// </summary>
        public event EventHandler<StateChangeEventArgs> PreviewClose;
        public event EventHandler<StateChangeEventArgs> Close;
        public event EventHandler<RadRoutedEventArgs> PaneStateChange;
        public event EventHandler<ElementCreatedEventArgs> ElementCreated;

        internal void OnActivePaneChanged(RadPane oldPane, RadPane newPane)
        {
            if (ReferenceEquals(oldPane, newPane)) return;
            ActivePane = newPane;
            ActivePaneChanged?.Invoke(this, new ActivePangeChangedEventArgs(oldPane, newPane) { Source = this });
        }

        internal void OnPaneStateChanged(RadPane pane)
        {
            PaneStateChange?.Invoke(this, new RadRoutedEventArgs { Source = pane });
        }

        /// <summary>Closes a pane: PreviewClose may cancel (Handled), then the pane is removed and Close is raised.</summary>
        internal void ClosePane(RadPane pane)
        {
            if (!RequestClose(pane)) return;
            pane.IsHidden = true;
            Factory.RemovePaneInternal(pane);
        }

        /// <summary>Raises PreviewClose (false when cancelled) and then Close.</summary>
        internal bool RequestClose(RadPane pane)
        {
            var panes = new[] { pane };
            var preview = new StateChangeEventArgs(panes) { Source = this };
            PreviewClose?.Invoke(this, preview);
            if (preview.Handled) return false;
            Close?.Invoke(this, new StateChangeEventArgs(panes) { Source = this });
            return true;
        }

        /// <summary>Raised when a floating pane gets its ToolWindow.</summary>
        public event EventHandler<HostWindowCreatedEventArgs> ToolWindowCreated;

        internal void RaiseToolWindowCreated(ToolWindow window)
        {
            ToolWindowCreated?.Invoke(this, new HostWindowCreatedEventArgs(window) { Source = this });
            RaiseElementCreated(this, window);
        }

        internal void RaiseElementCreated(DependencyObject source, DependencyObject created)
        {
            ElementCreated?.Invoke(this, new ElementCreatedEventArgs(source, created));
        }

        // ---- attached properties ----

        public static readonly DependencyProperty SerializationTagProperty = DependencyProperty.RegisterAttached(
            "SerializationTag", typeof(string), typeof(RadDocking), new PropertyMetadata(null));

        /// <summary>
        /// Only stored, because nothing in this stub saves or loads a layout by this tag as Telerik
        /// does.
        /// </summary>
        public static string GetSerializationTag(DependencyObject obj) => (string)obj.GetValue(SerializationTagProperty);

        public static void SetSerializationTag(DependencyObject obj, string value) => obj.SetValue(SerializationTagProperty, value);

        public static readonly DependencyProperty FloatingLocationProperty = DependencyProperty.RegisterAttached(
            "FloatingLocation", typeof(Point), typeof(RadDocking), new PropertyMetadata(new Point(double.NaN, double.NaN)));

        public static Point GetFloatingLocation(DependencyObject obj) => (Point)obj.GetValue(FloatingLocationProperty);

        public static void SetFloatingLocation(DependencyObject obj, Point value) => obj.SetValue(FloatingLocationProperty, value);

        public static readonly DependencyProperty FloatingSizeProperty = DependencyProperty.RegisterAttached(
            "FloatingSize", typeof(Size), typeof(RadDocking), new PropertyMetadata(new Size(300, 200)));

        public static Size GetFloatingSize(DependencyObject obj) => (Size)obj.GetValue(FloatingSizeProperty);

        public static void SetFloatingSize(DependencyObject obj, Size value) => obj.SetValue(FloatingSizeProperty, value);
    }

    /// <summary>Split container: lays its children out in a stacked or side-by-side grid.</summary>
    public class RadSplitContainer : ItemsControl, ISplitItem
    {
        public RadSplitContainer()
        {
            UpdatePanel();
        }

        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            "Orientation", typeof(Orientation), typeof(RadSplitContainer),
            new PropertyMetadata(Orientation.Horizontal, (d, e) => ((RadSplitContainer)d).UpdatePanel()));

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public static readonly DependencyProperty InitialPositionProperty = DependencyProperty.Register(
            "InitialPosition", typeof(DockState), typeof(RadSplitContainer), new PropertyMetadata(DockState.DockedLeft));

        public DockState InitialPosition
        {
            get { return (DockState)GetValue(InitialPositionProperty); }
            set { SetValue(InitialPositionProperty, value); }
        }

        private void UpdatePanel()
        {
            // Equal cells with no splitters, so children cannot be resized against each other as
            // in Telerik.
            var factory = new FrameworkElementFactory(typeof(UniformGrid));
            factory.SetValue(Orientation == Orientation.Vertical ? UniformGrid.ColumnsProperty : UniformGrid.RowsProperty, 1);
            ItemsPanel = new ItemsPanelTemplate(factory);
        }

        public Control Control => this;

        public RadSplitContainer ParentContainer => ItemsControlFromItemContainer(this) as RadSplitContainer ?? Parent as RadSplitContainer;

        public bool IsInDocumentHost => this.ParentOfType<RadDocking>() is RadDocking d && ReferenceEquals(d.DocumentHost, this);
    }

    /// <summary>A tab group of panes.</summary>
    public class RadPaneGroup : System.Windows.Controls.TabControl, ISplitItem
    {
        public Control Control => this;

        public RadSplitContainer ParentContainer => ItemsControlFromItemContainer(this) as RadSplitContainer ?? Parent as RadSplitContainer;

        public IEnumerable<RadPane> EnumeratePanes() => Items.OfType<RadPane>().ToList();

        public IEnumerable<RadPane> Panes => EnumeratePanes();

        public void RemovePane(RadPane pane)
        {
            Items.Remove(pane);
        }

        /// <summary>Raised after a pane changed its place in the group (index from OldIndex to NewIndex).</summary>
        public event EventHandler<Telerik.Windows.Controls.TabControl.ItemReorderedEventArgs> ItemReordered;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (!ReferenceEquals(e.OriginalSource, this)) return;
            var oldPane = e.RemovedItems.OfType<RadPane>().FirstOrDefault();
            var newPane = e.AddedItems.OfType<RadPane>().FirstOrDefault();
            this.ParentOfType<RadDocking>()?.OnActivePaneChanged(oldPane, newPane);
        }
    }

    /// <summary>A pane: a tab of a RadPaneGroup with docking flags.</summary>
    public class RadPane : TabItem
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(object), typeof(RadPane), new PropertyMetadata(null));

        public object Title
        {
            get { return GetValue(TitleProperty) ?? Header; }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
            "IsActive", typeof(bool), typeof(RadPane), new PropertyMetadata(false, OnIsActiveChanged));

        /// <summary>Setting true selects the pane in its group and focuses it.</summary>
        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        private static void OnIsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                var pane = (RadPane)d;
                pane.IsSelected = true;
                pane.Focus();
            }
        }

        public static readonly DependencyProperty IsHiddenProperty = DependencyProperty.Register(
            "IsHidden", typeof(bool), typeof(RadPane),
            new PropertyMetadata(false, (d, e) => ((RadPane)d).Visibility = (bool)e.NewValue ? Visibility.Collapsed : Visibility.Visible));

        public bool IsHidden
        {
            get { return (bool)GetValue(IsHiddenProperty); }
            set { SetValue(IsHiddenProperty, value); }
        }

        public static readonly DependencyProperty CanUserCloseProperty = DependencyProperty.Register(
            "CanUserClose", typeof(bool), typeof(RadPane), new PropertyMetadata(true));

        public bool CanUserClose
        {
            get { return (bool)GetValue(CanUserCloseProperty); }
            set { SetValue(CanUserCloseProperty, value); }
        }

        public static readonly DependencyProperty PaneHeaderVisibilityProperty = DependencyProperty.Register(
            "PaneHeaderVisibility", typeof(Visibility), typeof(RadPane), new PropertyMetadata(Visibility.Visible));

        public Visibility PaneHeaderVisibility
        {
            get { return (Visibility)GetValue(PaneHeaderVisibilityProperty); }
            set { SetValue(PaneHeaderVisibilityProperty, value); }
        }

        /// <summary>
        /// Nothing in this stub reads CanFloat or CanUserPin, while in Telerik they decide whether
        /// the pane can float and whether it shows a pin button.
        /// </summary>
        public bool CanFloat { get; set; } = true;
        public bool CanUserPin { get; set; } = true;
        public bool IsFloating { get; private set; }
        public bool IsInDocumentHost => this.ParentOfType<RadSplitContainer>()?.IsInDocumentHost ?? false;

        public RadPaneGroup PaneGroup => ItemsControl.ItemsControlFromItemContainer(this) as RadPaneGroup ?? Parent as RadPaneGroup;

        private RadDocking floatingOwner;
        private ToolWindow toolWindow;

        /// <summary>
        /// Moves the pane into a ToolWindow placed at RadDocking.FloatingLocation with
        /// RadDocking.FloatingSize. Closing that window closes the pane (RadDocking.PreviewClose/Close).
        /// </summary>
        public void MakeFloatingDockable()
        {
            if (IsFloating) return;
            var docking = this.ParentOfType<RadDocking>();
            PaneGroup?.Items.Remove(this);

            var group = new RadPaneGroup();
            group.Items.Add(this);
            var container = new RadSplitContainer();
            container.Items.Add(group);
            var size = RadDocking.GetFloatingSize(this);
            var location = RadDocking.GetFloatingLocation(this);
            toolWindow = new ToolWindow
            {
                Content = container,
                Title = Title?.ToString() ?? Header?.ToString() ?? string.Empty,
                Width = size.Width,
                Height = size.Height,
                Owner = docking == null ? null : Window.GetWindow(docking),
            };
            if (!double.IsNaN(location.X) && !double.IsNaN(location.Y))
            {
                toolWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                toolWindow.Left = location.X;
                toolWindow.Top = location.Y;
            }
            toolWindow.Closing += OnToolWindowClosing;
            floatingOwner = docking;
            IsFloating = true;
            docking?.RaiseElementCreated(docking, group);
            docking?.RaiseToolWindowCreated(toolWindow);
            toolWindow.Show();
            docking?.OnPaneStateChanged(this);
        }

        private void OnToolWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!IsFloating) return;
            if (floatingOwner != null && !floatingOwner.RequestClose(this))
            {
                e.Cancel = true;
                return;
            }
            LeaveToolWindow();
            IsHidden = true;
        }

        private void LeaveToolWindow()
        {
            PaneGroup?.Items.Remove(this);
            IsFloating = false;
            if (toolWindow != null) toolWindow.Closing -= OnToolWindowClosing;
            toolWindow = null;
        }

        /// <summary>Removes the pane from its group (through RadDocking when it has one).</summary>
        public void RemoveFromParent()
        {
            var group = PaneGroup;
            group?.Items.Remove(this);
        }

        // A middle click on the tab closes a closable pane.
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.ChangedButton == MouseButton.Middle && CanUserClose)
            {
                var docking = this.ParentOfType<RadDocking>();
                if (docking != null)
                {
                    docking.ClosePane(this);
                    e.Handled = true;
                }
            }
        }
    }

    /// <summary>A pane meant for the document host.</summary>
    public class RadDocumentPane : RadPane
    {
    }
}

namespace Telerik.Windows.Controls.Docking
{
    /// <summary>Arguments of RadDocking.ActivePaneChanged (name as the callers spell it).</summary>
    public class ActivePangeChangedEventArgs : RadRoutedEventArgs
    {
        public ActivePangeChangedEventArgs(RadPane oldPane, RadPane newPane)
        {
            OldPane = oldPane;
            NewPane = newPane;
        }

        public RadPane OldPane { get; }
        public RadPane NewPane { get; }
    }

    /// <summary>Arguments of the close/state events: the panes concerned; Handled cancels a preview.</summary>
    public class StateChangeEventArgs : RadRoutedEventArgs
    {
        public StateChangeEventArgs(IEnumerable<RadPane> panes)
        {
            Panes = panes?.ToList() ?? new List<RadPane>();
        }

        public IEnumerable<RadPane> Panes { get; }
    }

    public class ElementCreatedEventArgs : RadRoutedEventArgs
    {
        public ElementCreatedEventArgs(DependencyObject sourceElement, DependencyObject createdElement)
        {
            SourceElement = sourceElement;
            CreatedElement = createdElement;
        }

        public DependencyObject SourceElement { get; }
        public DependencyObject CreatedElement { get; }
    }

    /// <summary>The window that hosts floating panes.</summary>
    public class ToolWindow : WindowBase
    {
        public ToolWindow()
        {
            ShowInTaskbar = false;
            WindowStyle = WindowStyle.ToolWindow;
        }
    }

    /// <summary>
    /// Turns the items of RadDocking.PanesSource into panes and places/removes them.
    /// </summary>
    public class DockingPanesFactory
    {
        internal RadPane GetPaneFromItemInternal(RadDocking docking, object item) => GetPaneFromItem(docking, item);
        internal void AddPaneInternal(RadDocking docking, RadPane pane) => AddPane(docking, pane);
        internal void RemovePaneInternal(RadPane pane) => RemovePane(pane);

        /// <summary>An item that is a RadPane is used as is; otherwise a pane is made with the item as DataContext.</summary>
        protected virtual RadPane GetPaneFromItem(RadDocking radDocking, object item)
        {
            if (item is RadPane pane) return pane;
            var created = CreatePaneForItem(item);
            PrepareContainerForItem(created, item);
            return created;
        }

        protected virtual RadPane CreatePaneForItem(object item)
        {
            return new RadPane();
        }

        protected virtual void PrepareContainerForItem(RadPane pane, object item)
        {
            pane.DataContext = item;
            pane.Content = item;
        }

        /// <summary>Default placement: the first pane group of the document host, else any group.</summary>
        protected virtual void AddPane(RadDocking radDocking, RadPane pane)
        {
            var groups = radDocking.SplitItems.OfType<RadPaneGroup>().ToList();
            var target = groups.FirstOrDefault(g => g.ParentOfType<RadSplitContainer>() is RadSplitContainer c && c.IsInDocumentHost)
                         ?? groups.FirstOrDefault();
            if (target == null)
            {
                target = new RadPaneGroup();
                var container = new RadSplitContainer();
                container.Items.Add(target);
                if (radDocking.DocumentHost == null) radDocking.DocumentHost = container;
                else radDocking.Items.Add(container);
                radDocking.RaiseElementCreated(radDocking, target);
            }
            target.Items.Add(pane);
        }

        protected virtual void RemovePane(RadPane pane)
        {
            pane.RemoveFromParent();
        }
    }
}

namespace Telerik.Windows.Controls.TabControl
{
    /// <summary>Arguments of ItemReordered: where a tab item was and where it went.</summary>
    public class ItemReorderedEventArgs : EventArgs
    {
        public ItemReorderedEventArgs(int oldIndex, int newIndex)
        {
            OldIndex = oldIndex;
            NewIndex = newIndex;
        }

        public int OldIndex { get; }
        public int NewIndex { get; }
    }
}
