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
    }

    public class RadListBox : ListBox
    {
        protected override DependencyObject GetContainerForItemOverride() => new RadListBoxItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is ListBoxItem;

        /// <summary>Behaviour that reorders items dropped within the list (see ListBoxDragDropBehavior).</summary>
        public Telerik.Windows.DragDrop.Behaviors.ListBoxDragDropBehavior DragDropBehavior { get; set; }
    }

    public class RadListBoxItem : ListBoxItem
    {
    }

    public class RadMenuItem : MenuItem
    {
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
        protected override DependencyObject GetContainerForItemOverride() => new RadTreeViewItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is TreeViewItem;

        /// <summary>Expands every item (containers are generated level by level).</summary>
        public void ExpandAll()
        {
            foreach (var item in Items) Expand(ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem);
        }

        public void CollapseAll()
        {
            foreach (var item in Items)
                if (ItemContainerGenerator.ContainerFromItem(item) is TreeViewItem tvi) tvi.IsExpanded = false;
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

        public bool IsInEditMode { get; set; }

        public RadTreeView ParentTreeView => this.ParentOfType<RadTreeView>();
    }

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

        public static readonly DependencyProperty MaskProperty = DependencyProperty.Register(
            "Mask", typeof(string), typeof(RadMaskedTextInput), new PropertyMetadata(string.Empty));

        public string Mask
        {
            get { return (string)GetValue(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }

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

        public bool AllowNext { get; set; } = true;
        public bool AllowPrevious { get; set; } = true;
        public bool AllowFinish { get; set; } = true;
        public bool AllowCancel { get; set; } = true;
        public bool AllowHelp { get; set; }
        public Visibility ButtonsVisibilityMode { get; set; } = Visibility.Visible;
        public Visibility HeaderVisibility { get; set; } = Visibility.Visible;
        public Visibility FooterVisibility { get; set; } = Visibility.Visible;
        public object FooterTemplate { get; set; }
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
        private readonly ObservableCollection<WizardPage> wizardPages = new ObservableCollection<WizardPage>();

        public RadWizard()
        {
            var back = new Button { Content = "< Back", Command = Wizard.RadWizardCommands.MoveCurrentToPrevious, MinWidth = 75, Margin = new Thickness(4) };
            var next = new Button { Content = "Next >", Command = Wizard.RadWizardCommands.MoveCurrentToNext, MinWidth = 75, Margin = new Thickness(4) };
            var finish = new Button { Content = "Finish", Command = Wizard.RadWizardCommands.Finish, MinWidth = 75, Margin = new Thickness(4) };
            var cancel = new Button { Content = "Cancel", Command = Wizard.RadWizardCommands.Cancel, MinWidth = 75, Margin = new Thickness(4) };
            var bar = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            bar.Children.Add(back);
            bar.Children.Add(next);
            bar.Children.Add(finish);
            bar.Children.Add(cancel);
            var layout = new DockPanel();
            DockPanel.SetDock(bar, Dock.Bottom);
            layout.Children.Add(bar);
            layout.Children.Add(pageHost);
            Content = layout;

            CommandBindings.Add(new CommandBinding(Wizard.RadWizardCommands.MoveCurrentToNext,
                (s, e) => { SelectedPageIndex++; e.Handled = true; },
                (s, e) => { e.CanExecute = SelectedPage?.AllowNext != false && SelectedPageIndex < wizardPages.Count - 1; e.Handled = true; }));
            CommandBindings.Add(new CommandBinding(Wizard.RadWizardCommands.MoveCurrentToPrevious,
                (s, e) => { SelectedPageIndex--; e.Handled = true; },
                (s, e) => { e.CanExecute = SelectedPage?.AllowPrevious != false && SelectedPageIndex > 0; e.Handled = true; }));
            CommandBindings.Add(new CommandBinding(Wizard.RadWizardCommands.Finish,
                (s, e) => { Finish?.Invoke(this, new NavigationButtonsEventArgs(SelectedPageIndex)); e.Handled = true; },
                (s, e) => { e.CanExecute = SelectedPage?.AllowFinish != false; e.Handled = true; }));
            CommandBindings.Add(new CommandBinding(Wizard.RadWizardCommands.Cancel,
                (s, e) => { Cancel?.Invoke(this, new NavigationButtonsEventArgs(SelectedPageIndex)); e.Handled = true; },
                (s, e) => { e.CanExecute = SelectedPage?.AllowCancel != false; e.Handled = true; }));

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
                (d, e) => ((RadWizard)d).OnSelectedPageIndexChanged((int)e.OldValue, (int)e.NewValue),
                (d, v) => Math.Max(-1, Math.Min((int)v, ((RadWizard)d).wizardPages.Count - 1))));

        public int SelectedPageIndex
        {
            get { return (int)GetValue(SelectedPageIndexProperty); }
            set { SetValue(SelectedPageIndexProperty, value); }
        }

        public WizardPage SelectedPage
        {
            get { return SelectedPageIndex >= 0 && SelectedPageIndex < wizardPages.Count ? wizardPages[SelectedPageIndex] : null; }
            set { SelectedPageIndex = wizardPages.IndexOf(value); }
        }

        public event EventHandler<SelectedPageChangedEventArgs> SelectionChanged;
        public event EventHandler<NavigationButtonsEventArgs> Finish;
        public event EventHandler<NavigationButtonsEventArgs> Cancel;

        private void OnSelectedPageIndexChanged(int oldIndex, int newIndex)
        {
            ShowSelected();
            SelectionChanged?.Invoke(this, new SelectedPageChangedEventArgs(
                oldIndex >= 0 && oldIndex < wizardPages.Count ? wizardPages[oldIndex] : null, SelectedPage));
        }

        private void ShowSelected()
        {
            pageHost.Content = SelectedPage;
        }
    }

    public class SelectedPageChangedEventArgs : RadRoutedEventArgs
    {
        public SelectedPageChangedEventArgs(WizardPage oldPage, WizardPage newPage)
        {
            OldPage = oldPage;
            NewPage = newPage;
        }

        public WizardPage OldPage { get; }
        public WizardPage NewPage { get; }
    }

    public class NavigationButtonsEventArgs : RadRoutedEventArgs
    {
        public NavigationButtonsEventArgs(int selectedPageIndex)
        {
            SelectedPageIndex = selectedPageIndex;
        }

        public int SelectedPageIndex { get; }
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

        public void Execute(object parameter) => execute(parameter);

        public void InvalidateCanExecute() => CommandManager.InvalidateRequerySuggested();
    }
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
        public static RoutedUICommand Help { get; } = new RoutedUICommand("Help", "Help", typeof(RadWizardCommands));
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
        public ModifierKeys KeyStates { get; set; }
    }

    /// <summary>
    /// Reorders/moves items between list boxes. Drop inserts the dragged items into the target
    /// source, DragDropCompleted removes them from the source (when moved).
    /// </summary>
    public class ListBoxDragDropBehavior
    {
        public bool AllowReorder { get; set; } = true;

        public virtual bool CanStartDrag(DragDropState state) => state.DraggedItems.Count > 0;

        public virtual bool CanDrop(DragDropState state) => state.TargetItemsSource is IList list && !list.IsReadOnly && !list.IsFixedSize;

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
        }

        public virtual object CoerceDraggedItems(DragDropState state) => state.DraggedItems;
    }
}
