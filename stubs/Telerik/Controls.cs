// Stands in here for Telerik UI for WPF (buttons, lists, menus, tree, tool bar, inputs, glyphs, wizard, drag and drop); written for this code base, not the maker's code.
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
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    public class RadButton : Button
    {
    }

    public class RadToggleButton : ToggleButton
    {
    }

    public class RadComboBox : ComboBox
    {
        protected override DependencyObject GetContainerForItemOverride() => new RadComboBoxItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is ComboBoxItem;
    }

    public class RadComboBoxItem : ComboBoxItem
    {
    }

    /// <summary>
    /// List box; with a DragDropBehavior its items can be dragged (mouse) to reorder them or to
    /// move them to another RadListBox, the behaviour deciding what happens.
    /// </summary>
    public class RadListBox : ListBox
    {
        private const string DragFormat = "Telerik.Windows.Controls.RadListBox.DraggedItems";
        private Point? dragStart;
        private Telerik.Windows.DragDrop.Behaviors.ListBoxDragDropBehavior dragDropBehavior;

        protected override DependencyObject GetContainerForItemOverride() => new RadListBoxItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is ListBoxItem;

        public Telerik.Windows.DragDrop.Behaviors.ListBoxDragDropBehavior DragDropBehavior
        {
            get { return dragDropBehavior; }
            set
            {
                dragDropBehavior = value;
                AllowDrop = value != null;
            }
        }

        private sealed class DragPayload
        {
            public RadListBox Source;
            public Telerik.Windows.DragDrop.Behaviors.DragDropState State;
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            dragStart = DragDropBehavior != null && ItemFrom(e.OriginalSource) != null ? e.GetPosition(this) : (Point?)null;
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (dragStart == null || e.LeftButton != MouseButtonState.Pressed) return;
            var delta = e.GetPosition(this) - dragStart.Value;
            if (Math.Abs(delta.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(delta.Y) < SystemParameters.MinimumVerticalDragDistance) return;
            dragStart = null;
            var items = SelectedItems.Cast<object>().ToList();
            if (items.Count == 0) return;
            var state = new Telerik.Windows.DragDrop.Behaviors.DragDropState { DraggedItems = items, SourceItemsSource = ItemsSource ?? Items };
            if (!DragDropBehavior.CanStartDrag(state)) return;
            var payload = new DragPayload { Source = this, State = state };
            var effects = System.Windows.DragDrop.DoDragDrop(this, new DataObject(DragFormat, payload), DragDropEffects.Move);
            if (effects == DragDropEffects.None) DragDropBehavior.DragDropCanceled(state);
            else DragDropBehavior.DragDropCompleted(state);
        }

        private DragPayload PayloadFrom(DragEventArgs e) =>
            DragDropBehavior != null && e.Data.GetDataPresent(DragFormat) ? e.Data.GetData(DragFormat) as DragPayload : null;

        private Telerik.Windows.DragDrop.Behaviors.DragDropState TargetState(DragPayload payload, DragEventArgs e)
        {
            var state = payload.State;
            state.TargetItemsSource = ItemsSource ?? Items;
            state.IsSameControl = ReferenceEquals(payload.Source, this);
            var target = ItemFrom(e.OriginalSource);
            state.TargetItem = target?.DataContext;
            state.InsertIndex = target == null ? Items.Count : ItemContainerGenerator.IndexFromContainer(target);
            return state;
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            var payload = PayloadFrom(e);
            if (payload == null) return;
            e.Effects = DragDropBehavior.CanDrop(TargetState(payload, e)) ? DragDropEffects.Move : DragDropEffects.None;
            e.Handled = true;
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            var payload = PayloadFrom(e);
            if (payload == null) return;
            var state = TargetState(payload, e);
            if (DragDropBehavior.CanDrop(state))
            {
                DragDropBehavior.Drop(state);
                e.Effects = DragDropEffects.Move;
            }
            else e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        private ListBoxItem ItemFrom(object originalSource) =>
            originalSource as ListBoxItem ?? (originalSource as DependencyObject)?.ParentOfType<ListBoxItem>();
    }

    public class RadListBoxItem : ListBoxItem
    {
    }

    /// <summary>Menu item whose Click and SubmenuOpened/Closed events carry RadRoutedEventArgs.</summary>
    public class RadMenuItem : MenuItem
    {
        protected override DependencyObject GetContainerForItemOverride() => new RadMenuItem();

        protected override void OnClick()
        {
            if (IsCheckable) SetCurrentValue(IsCheckedProperty, !IsChecked);
            if (!IsKeyboardFocusWithin) Focus();
            // As with WPF's menu item, Click and the command run after the menu has rendered its close.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
            {
                RaiseEvent(new RadRoutedEventArgs(ClickEvent, this));
                var command = Command;
                if (command is RoutedCommand routed)
                {
                    var target = CommandTarget ?? this;
                    if (routed.CanExecute(CommandParameter, target)) routed.Execute(CommandParameter, target);
                }
                else if (command != null && command.CanExecute(CommandParameter))
                {
                    command.Execute(CommandParameter);
                }
            }));
        }

        protected override void OnSubmenuOpened(RoutedEventArgs e)
        {
            base.OnSubmenuOpened(e is RadRoutedEventArgs ? e : new RadRoutedEventArgs(e.RoutedEvent, this));
        }

        protected override void OnSubmenuClosed(RoutedEventArgs e)
        {
            base.OnSubmenuClosed(e is RadRoutedEventArgs ? e : new RadRoutedEventArgs(e.RoutedEvent, this));
        }
    }

    /// <summary>A separator line in a menu.</summary>
    public class RadMenuSeparatorItem : RadMenuItem
    {
        public RadMenuSeparatorItem()
        {
            IsEnabled = false;
            Focusable = false;
            Header = new Separator { MinWidth = 60 };
        }
    }

    public class RadMenu : Menu
    {
        protected override DependencyObject GetContainerForItemOverride() => new RadMenuItem();
    }

    public class RadContextMenu : ContextMenu
    {
        public static readonly DependencyProperty ContextMenuProperty = DependencyProperty.RegisterAttached(
            "ContextMenu", typeof(RadContextMenu), typeof(RadContextMenu),
            new PropertyMetadata(null, (d, e) => { if (d is FrameworkElement fe) fe.ContextMenu = e.NewValue as ContextMenu; }));

        public static RadContextMenu GetContextMenu(DependencyObject element) => (RadContextMenu)element.GetValue(ContextMenuProperty);

        public static void SetContextMenu(DependencyObject element, RadContextMenu value) => element.SetValue(ContextMenuProperty, value);
    }

    public class RadTreeView : System.Windows.Controls.TreeView
    {
        /// <summary>Raised (bubbling, OriginalSource = the item) when an item is clicked.</summary>
        public static readonly RoutedEvent ItemClickEvent = EventManager.RegisterRoutedEvent(
            "ItemClick", RoutingStrategy.Bubble, typeof(EventHandler<RadRoutedEventArgs>), typeof(RadTreeView));

        /// <summary>Raised (bubbling, OriginalSource = the item) when an item is double-clicked.</summary>
        public static readonly RoutedEvent ItemDoubleClickEvent = EventManager.RegisterRoutedEvent(
            "ItemDoubleClick", RoutingStrategy.Bubble, typeof(EventHandler<RadRoutedEventArgs>), typeof(RadTreeView));

        public event EventHandler<RadRoutedEventArgs> ItemClick
        {
            add { AddHandler(ItemClickEvent, value); }
            remove { RemoveHandler(ItemClickEvent, value); }
        }

        public event EventHandler<RadRoutedEventArgs> ItemDoubleClick
        {
            add { AddHandler(ItemDoubleClickEvent, value); }
            remove { RemoveHandler(ItemDoubleClickEvent, value); }
        }

        protected override DependencyObject GetContainerForItemOverride() => new RadTreeViewItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is TreeViewItem;

        public static readonly new DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            "SelectedItem", typeof(object), typeof(RadTreeView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemPropertyChanged));

        private bool syncingSelection;

        /// <summary>The selected item; unlike WPF's TreeView it can be set (and bound two-way).</summary>
        public new object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>Raised before a new selection is taken over; Handled = true keeps the previous selection.</summary>
        public event SelectionChangedEventHandler PreviewSelectionChanged;

        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            if (!syncingSelection && e.NewValue != null && PreviewSelectionChanged != null)
            {
                var args = new SelectionChangedEventArgs(Selector.SelectionChangedEvent,
                    e.OldValue == null ? new object[0] : new[] { e.OldValue }, new[] { e.NewValue });
                PreviewSelectionChanged(this, args);
                if (args.Handled)
                {
                    syncingSelection = true;
                    if (ContainerFor(this, e.NewValue) is TreeViewItem added) added.IsSelected = false;
                    if (ContainerFor(this, e.OldValue) is TreeViewItem removed) removed.IsSelected = true;
                    syncingSelection = false;
                    return;
                }
            }
            base.OnSelectedItemChanged(e);
            if (syncingSelection) return;
            syncingSelection = true;
            SetCurrentValue(SelectedItemProperty, base.SelectedItem);
            syncingSelection = false;
        }

        private static void OnSelectedItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tree = (RadTreeView)d;
            if (tree.syncingSelection) return;
            tree.syncingSelection = true;
            try
            {
                if (e.NewValue == null)
                {
                    if (tree.ContainerFor(tree, base_SelectedItem(tree)) is TreeViewItem old) old.IsSelected = false;
                }
                else if (tree.ContainerFor(tree, e.NewValue) is TreeViewItem item)
                {
                    item.IsSelected = true;
                }
            }
            finally
            {
                tree.syncingSelection = false;
            }
        }

        private static object base_SelectedItem(System.Windows.Controls.TreeView tree) => tree.SelectedItem;

        // Looks through the generated containers (depth first) for the item.
        private TreeViewItem ContainerFor(ItemsControl parent, object item)
        {
            if (item == null) return null;
            if (parent.ItemContainerGenerator.ContainerFromItem(item) is TreeViewItem direct) return direct;
            foreach (var child in parent.Items)
                if (parent.ItemContainerGenerator.ContainerFromItem(child) is TreeViewItem container && ContainerFor(container, item) is TreeViewItem found)
                    return found;
            return null;
        }

        /// <summary>Expands every item (containers are generated level by level).</summary>
        public void ExpandAll()
        {
            foreach (var item in Items) Expand(ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem);
        }

        private static void Expand(TreeViewItem item)
        {
            if (item == null) return;
            item.IsExpanded = true;
            item.ApplyTemplate();
            item.UpdateLayout();
            foreach (var child in item.Items) Expand(item.ItemContainerGenerator.ContainerFromItem(child) as TreeViewItem);
        }
    }

    public class RadTreeViewItem : TreeViewItem
    {
        protected override DependencyObject GetContainerForItemOverride() => new RadTreeViewItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is TreeViewItem;

        /// <summary>
        /// In this stub IsInEditMode is a plain property and setting it does nothing, whereas in
        /// the library setting it to true puts the item's header into edit mode.
        /// </summary>
        public bool IsInEditMode { get; set; }

        // Only the item under the mouse reports the click (not its parent items).
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (IsHeaderHit(e)) RaiseEvent(new RadRoutedEventArgs(RadTreeView.ItemClickEvent, this));
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (e.ChangedButton == MouseButton.Left && IsHeaderHit(e))
                RaiseEvent(new RadRoutedEventArgs(RadTreeView.ItemDoubleClickEvent, this));
        }

        private bool IsHeaderHit(MouseEventArgs e) =>
            e.OriginalSource is DependencyObject source && ReferenceEquals(source as TreeViewItem ?? source.ParentOfType<TreeViewItem>(), this);

        /// <summary>The item that holds this one (null for a root item).</summary>
        public RadTreeViewItem ParentItem => ItemsControlFromItemContainer(this) as RadTreeViewItem;    }

    public class RadToolBar : ToolBar
    {
    }

    public class RadToolBarTray : ToolBarTray
    {
    }

    /// <summary>
    /// Button with a drop-down part: DropDownContent is shown in a popup below the button
    /// when the arrow part is pressed or IsOpen is set.
    /// </summary>
    public class RadSplitButton : Button
    {
        private readonly Popup popup;
        private readonly ContentControl popupContent = new ContentControl();

        public RadSplitButton()
        {
            popup = new Popup
            {
                Child = new Border { Child = popupContent, Background = SystemColors.MenuBrush, BorderBrush = SystemColors.ActiveBorderBrush, BorderThickness = new Thickness(1) },
                PlacementTarget = this,
                Placement = PlacementMode.Bottom,
                StaysOpen = false,
            };
            AddLogicalChild(popup);
            popup.Closed += (s, e) => IsOpen = false;
            // The drop-down opens on a right-button release anywhere on the button, since this
            // stub has no separate arrow part; the library's split button opens it from its own
            // drop-down arrow part.
            MouseRightButtonUp += (s, e) => { IsOpen = true; e.Handled = true; };
        }

        protected override System.Collections.IEnumerator LogicalChildren
        {
            get
            {
                var list = new List<object>();
                var inner = base.LogicalChildren;
                if (inner != null) while (inner.MoveNext()) list.Add(inner.Current);
                list.Add(popup);
                return list.GetEnumerator();
            }
        }

        public static readonly DependencyProperty DropDownContentProperty = DependencyProperty.Register(
            "DropDownContent", typeof(object), typeof(RadSplitButton),
            new PropertyMetadata(null, (d, e) => ((RadSplitButton)d).popupContent.Content = e.NewValue));

        public object DropDownContent
        {
            get { return GetValue(DropDownContentProperty); }
            set { SetValue(DropDownContentProperty, value); }
        }

        public static readonly DependencyProperty DropDownContentTemplateProperty = DependencyProperty.Register(
            "DropDownContentTemplate", typeof(DataTemplate), typeof(RadSplitButton),
            new PropertyMetadata(null, (d, e) => ((RadSplitButton)d).popupContent.ContentTemplate = e.NewValue as DataTemplate));

        public DataTemplate DropDownContentTemplate
        {
            get { return (DataTemplate)GetValue(DropDownContentTemplateProperty); }
            set { SetValue(DropDownContentTemplateProperty, value); }
        }

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            "IsOpen", typeof(bool), typeof(RadSplitButton),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((RadSplitButton)d).popup.IsOpen = (bool)e.NewValue));

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }
    }

    public class RadDropDownButton : RadSplitButton
    {
        protected override void OnClick()
        {
            IsOpen = !IsOpen;
            base.OnClick();
        }
    }

    /// <summary>Text input whose text is exposed as Value (Mask is kept for the callers).</summary>
    public class RadMaskedTextInput : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(string), typeof(RadMaskedTextInput),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// The mask is only stored in this stub: typed text is never checked or formatted against
        /// it, and Value is the raw text, whereas the library's masked input restricts and formats
        /// entry by the mask.
        /// </summary>
        public static readonly DependencyProperty MaskProperty = DependencyProperty.Register(
            "Mask", typeof(string), typeof(RadMaskedTextInput), new PropertyMetadata(string.Empty));

        public string Mask
        {
            get { return (string)GetValue(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }

        /// <summary>
        /// EmptyContent is stored but never displayed in this stub, so an empty input shows
        /// nothing; the library's control shows this content while the input is empty.
        /// </summary>
        public static readonly DependencyProperty EmptyContentProperty = DependencyProperty.Register(
            "EmptyContent", typeof(object), typeof(RadMaskedTextInput), new PropertyMetadata(null));

        public object EmptyContent
        {
            get { return GetValue(EmptyContentProperty); }
            set { SetValue(EmptyContentProperty, value); }
        }

        private bool syncing;

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var input = (RadMaskedTextInput)d;
            if (input.syncing) return;
            input.syncing = true;
            input.Text = (string)e.NewValue ?? string.Empty;
            input.syncing = false;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (syncing) return;
            syncing = true;
            Value = Text;
            syncing = false;
        }
    }

    /// <summary>A font icon: Glyph is the character, Font the name given to RegisterFont (or a font family name).</summary>
    public class RadGlyph : TextBlock
    {
        private static readonly Dictionary<string, FontFamily> fonts = new Dictionary<string, FontFamily>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Makes a font family available under a short name for the Font property.</summary>
        public static void RegisterFont(FontFamily fontFamily, string fontName)
        {
            if (fontFamily == null) throw new ArgumentNullException(nameof(fontFamily));
            fonts[fontName ?? fontFamily.Source] = fontFamily;
        }

        public RadGlyph()
        {
            TextAlignment = TextAlignment.Center;
            VerticalAlignment = VerticalAlignment.Center;
        }

        public static readonly DependencyProperty GlyphProperty = DependencyProperty.Register(
            "Glyph", typeof(string), typeof(RadGlyph),
            new PropertyMetadata(null, (d, e) => ((RadGlyph)d).Text = (string)e.NewValue ?? string.Empty));

        public string Glyph
        {
            get { return (string)GetValue(GlyphProperty); }
            set { SetValue(GlyphProperty, value); }
        }

        public static readonly DependencyProperty FontProperty = DependencyProperty.Register(
            "Font", typeof(string), typeof(RadGlyph), new PropertyMetadata(null, OnFontChanged));

        public string Font
        {
            get { return (string)GetValue(FontProperty); }
            set { SetValue(FontProperty, value); }
        }

        private static void OnFontChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var name = (string)e.NewValue;
            if (string.IsNullOrEmpty(name)) return;
            ((RadGlyph)d).FontFamily = fonts.TryGetValue(name, out var family) ? family : new FontFamily(name);
        }
    }

    // ---- wizard ----

    /// <summary>A page of RadWizard.</summary>
    public class WizardPage : ContentControl
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            "Header", typeof(object), typeof(WizardPage), new PropertyMetadata(null));

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// AllowNext is a plain property here, not a dependency property as in the library, so it
        /// cannot be bound and a change is only seen when ShowSelected next runs (on a page change
        /// or a change to WizardPages).
        /// </summary>
        public bool AllowNext { get; set; } = true;
    }

    public class WelcomeWizardPage : WizardPage
    {
    }

    public class CompletionWizardPage : WizardPage
    {
    }

    /// <summary>
    /// Wizard: shows one of WizardPages at a time, with Back/Next/Finish/Cancel handled through
    /// RadWizardCommands (and a small button bar).
    /// </summary>
    public class RadWizard : ContentControl
    {
        private readonly ContentControl pageHost = new ContentControl();
        private readonly ContentControl headerHost = new ContentControl { Margin = new Thickness(8), FontWeight = FontWeights.Bold };
        private readonly ObservableCollection<WizardPage> wizardPages = new ObservableCollection<WizardPage>();
        private readonly Button back, next, finish, cancel;

        public RadWizard()
        {
            // The button captions are fixed English text in this stub; the library's wizard takes
            // them from its localization resources.
            back = new Button { Content = "< Back", Command = Wizard.RadWizardCommands.MoveCurrentToPrevious, MinWidth = 75, Margin = new Thickness(4) };
            next = new Button { Content = "Next >", Command = Wizard.RadWizardCommands.MoveCurrentToNext, MinWidth = 75, Margin = new Thickness(4) };
            finish = new Button { Content = "Finish", Command = Wizard.RadWizardCommands.Finish, MinWidth = 75, Margin = new Thickness(4) };
            cancel = new Button { Content = "Cancel", Command = Wizard.RadWizardCommands.Cancel, MinWidth = 75, Margin = new Thickness(4) };
            var bar = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            bar.Children.Add(back);
            bar.Children.Add(next);
            bar.Children.Add(finish);
            bar.Children.Add(cancel);
            var layout = new DockPanel();
            DockPanel.SetDock(headerHost, Dock.Top);
            DockPanel.SetDock(bar, Dock.Bottom);
            layout.Children.Add(headerHost);
            layout.Children.Add(bar);
            layout.Children.Add(pageHost);
            Content = layout;

            // The commands move whatever the page's Allow* flags say (callers run them after their own
            // checks); the flags only enable or disable the wizard's own buttons.
            CommandBindings.Add(new CommandBinding(Wizard.RadWizardCommands.MoveCurrentToNext,
                (s, e) => { SelectedPageIndex++; e.Handled = true; },
                (s, e) => { e.CanExecute = SelectedPageIndex < wizardPages.Count - 1; e.Handled = true; }));
            CommandBindings.Add(new CommandBinding(Wizard.RadWizardCommands.MoveCurrentToPrevious,
                (s, e) => { SelectedPageIndex--; e.Handled = true; },
                (s, e) => { e.CanExecute = SelectedPageIndex > 0; e.Handled = true; }));
            CommandBindings.Add(new CommandBinding(Wizard.RadWizardCommands.Finish,
                (s, e) => { Finish?.Invoke(this, new NavigationButtonsEventArgs(SelectedPageIndex) { Source = this }); e.Handled = true; },
                (s, e) => { e.CanExecute = true; e.Handled = true; }));
            CommandBindings.Add(new CommandBinding(Wizard.RadWizardCommands.Cancel,
                (s, e) => { Cancel?.Invoke(this, new NavigationButtonsEventArgs(SelectedPageIndex) { Source = this }); e.Handled = true; },
                (s, e) => { e.CanExecute = true; e.Handled = true; }));

            wizardPages.CollectionChanged += (s, e) =>
            {
                if (SelectedPageIndex < 0 && wizardPages.Count > 0) SelectedPageIndex = 0;
                else ShowSelected();
            };
        }

        /// <summary>The pages, in order.</summary>
        public ObservableCollection<WizardPage> WizardPages => wizardPages;

        public static readonly DependencyProperty SelectedPageIndexProperty = DependencyProperty.Register(
            "SelectedPageIndex", typeof(int), typeof(RadWizard),
            new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((RadWizard)d).ShowSelected(),
                (d, v) => Math.Max(-1, Math.Min((int)v, ((RadWizard)d).wizardPages.Count - 1))));

        public int SelectedPageIndex
        {
            get { return (int)GetValue(SelectedPageIndexProperty); }
            set { SetValue(SelectedPageIndexProperty, value); }
        }

        private WizardPage SelectedPage => SelectedPageIndex >= 0 && SelectedPageIndex < wizardPages.Count ? wizardPages[SelectedPageIndex] : null;

        public event EventHandler<NavigationButtonsEventArgs> Finish;
        public event EventHandler<NavigationButtonsEventArgs> Cancel;

        private void ShowSelected()
        {
            var page = SelectedPage;
            pageHost.Content = page;
            if (page != null) headerHost.SetBinding(ContentProperty, new System.Windows.Data.Binding(nameof(WizardPage.Header)) { Source = page });
            else headerHost.ClearValue(ContentProperty);
            bool last = SelectedPageIndex >= wizardPages.Count - 1;
            next.IsEnabled = page?.AllowNext != false;
            back.Visibility = page is WelcomeWizardPage ? Visibility.Collapsed : Visibility.Visible;
            next.Visibility = last ? Visibility.Collapsed : Visibility.Visible;
            finish.Visibility = last || page is CompletionWizardPage ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    public class NavigationButtonsEventArgs : RadRoutedEventArgs
    {
        public NavigationButtonsEventArgs(int selectedPageIndex)
        {
            SelectedPageIndex = selectedPageIndex;
        }

        public int SelectedPageIndex { get; }
    }

    /// <summary>
    /// Runs Command when the named event of the element it is attached to (through
    /// EventToCommandBehavior.EventBindings) is raised.
    /// </summary>
    public class EventBinding : Freezable
    {
        private Delegate handler;
        private System.Reflection.EventInfo eventInfo;
        private object target;

        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            "Command", typeof(ICommand), typeof(EventBinding), new PropertyMetadata(null));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
            "CommandParameter", typeof(object), typeof(EventBinding), new PropertyMetadata(null));

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public static readonly DependencyProperty EventNameProperty = DependencyProperty.Register(
            "EventName", typeof(string), typeof(EventBinding), new PropertyMetadata(null));

        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        public static readonly DependencyProperty PassEventArgsToCommandProperty = DependencyProperty.Register(
            "PassEventArgsToCommand", typeof(bool), typeof(EventBinding), new PropertyMetadata(false));

        /// <summary>When true (and CommandParameter is not set) the event arguments are the command parameter.</summary>
        public bool PassEventArgsToCommand
        {
            get { return (bool)GetValue(PassEventArgsToCommandProperty); }
            set { SetValue(PassEventArgsToCommandProperty, value); }
        }

        protected override Freezable CreateInstanceCore() => new EventBinding();

        internal void Attach(object element)
        {
            Detach();
            if (element == null || string.IsNullOrEmpty(EventName)) return;
            eventInfo = element.GetType().GetEvent(EventName);
            if (eventInfo == null) return;
            var method = typeof(EventBinding).GetMethod(nameof(OnEvent), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, method, false);
            if (handler == null) return;
            eventInfo.AddEventHandler(element, handler);
            target = element;
        }

        internal void Detach()
        {
            if (target != null && eventInfo != null && handler != null) eventInfo.RemoveEventHandler(target, handler);
            target = null;
            eventInfo = null;
            handler = null;
        }

        private void OnEvent(object sender, object args)
        {
            if (args is RoutedEventArgs routed && routed.Handled) return;
            var command = Command;
            if (command == null) return;
            object parameter = CommandParameter ?? (PassEventArgsToCommand ? args : null);
            if (command.CanExecute(parameter)) command.Execute(parameter);
        }
    }

    public class EventBindingCollection : FreezableCollection<EventBinding>
    {
    }

    /// <summary>Attached EventBindings: event-to-command bindings of an element.</summary>
    public static class EventToCommandBehavior
    {
        public static readonly DependencyProperty EventBindingsProperty = DependencyProperty.RegisterAttached(
            "EventBindingsInternal", typeof(EventBindingCollection), typeof(EventToCommandBehavior),
            new PropertyMetadata(null, OnEventBindingsChanged));

        /// <summary>The bindings of an element (created on first use).</summary>
        public static EventBindingCollection GetEventBindings(DependencyObject element)
        {
            var bindings = (EventBindingCollection)element.GetValue(EventBindingsProperty);
            if (bindings == null)
            {
                bindings = new EventBindingCollection();
                element.SetValue(EventBindingsProperty, bindings);
            }
            return bindings;
        }

        public static void SetEventBindings(DependencyObject element, EventBindingCollection value)
        {
            element.SetValue(EventBindingsProperty, value);
        }

        private static void OnEventBindingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is EventBindingCollection oldBindings)
                foreach (var binding in oldBindings) binding.Detach();
            if (e.NewValue is EventBindingCollection newBindings)
            {
                foreach (var binding in newBindings) binding.Attach(d);
                ((INotifyCollectionChanged)newBindings).CollectionChanged += (s, args) =>
                {
                    if (args.OldItems != null) foreach (EventBinding binding in args.OldItems) binding.Detach();
                    if (args.NewItems != null) foreach (EventBinding binding in args.NewItems) binding.Attach(d);
                };
            }
        }
    }

    /// <summary>ICommand running an action (with optional can-execute predicate).</summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Predicate<object> canExecute;

        public DelegateCommand(Action<object> execute) : this(execute, null) { }

        public DelegateCommand(Action<object> execute, Predicate<object> canExecute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) => canExecute == null || canExecute(parameter);

        public void Execute(object parameter) => execute(parameter);    }
}

namespace Telerik.Windows.Controls.Wizard
{
    /// <summary>The wizard navigation commands handled by RadWizard.</summary>
    public static class RadWizardCommands
    {
        public static RoutedUICommand MoveCurrentToNext { get; } = new RoutedUICommand("Next", "MoveCurrentToNext", typeof(RadWizardCommands));
        public static RoutedUICommand MoveCurrentToPrevious { get; } = new RoutedUICommand("Back", "MoveCurrentToPrevious", typeof(RadWizardCommands));
        public static RoutedUICommand Finish { get; } = new RoutedUICommand("Finish", "Finish", typeof(RadWizardCommands));
        public static RoutedUICommand Cancel { get; } = new RoutedUICommand("Cancel", "Cancel", typeof(RadWizardCommands));
    }
}

namespace Telerik.Windows.DragDrop.Behaviors
{
    /// <summary>State of a drag-and-drop operation handed to the behaviour's virtual methods.</summary>
    public class DragDropState
    {
        public IList<object> DraggedItems { get; set; } = new List<object>();
        public IEnumerable SourceItemsSource { get; set; }
        public IEnumerable TargetItemsSource { get; set; }
        public object TargetItem { get; set; }
        public int InsertIndex { get; set; } = -1;
        public bool IsSameControl { get; set; }
        public DragDropEffects Effects { get; set; } = DragDropEffects.Move;
    }

    /// <summary>
    /// Reorders/moves items between list boxes. Drop inserts the dragged items into the target
    /// source, DragDropCompleted removes them from the source (when moved).
    /// </summary>
    public class ListBoxDragDropBehavior
    {
        public virtual bool CanStartDrag(DragDropState state) => state.DraggedItems.Count > 0;

        public virtual bool CanDrop(DragDropState state) =>
            state.TargetItemsSource is IList list && !list.IsReadOnly && !list.IsFixedSize;

        public virtual void Drop(DragDropState state)
        {
            if (!(state.TargetItemsSource is IList target)) return;
            int index = state.InsertIndex < 0 || state.InsertIndex > target.Count ? target.Count : state.InsertIndex;
            if (state.IsSameControl)
            {
                // Reorder: take the items out first so the index stays right.
                foreach (var item in state.DraggedItems)
                {
                    int at = target.IndexOf(item);
                    if (at >= 0)
                    {
                        target.RemoveAt(at);
                        if (at < index) index--;
                    }
                }
            }
            foreach (var item in state.DraggedItems) target.Insert(index++, item);
        }

        public virtual void DragDropCompleted(DragDropState state)
        {
            if (state.IsSameControl || state.Effects != DragDropEffects.Move) return;
            if (state.SourceItemsSource is IList source)
                foreach (var item in state.DraggedItems) source.Remove(item);
        }

        public virtual void DragDropCanceled(DragDropState state)
        {
        }    }
}
