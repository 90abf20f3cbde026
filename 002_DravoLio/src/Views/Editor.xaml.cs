/*
 * Controls the editor's document panes in two ways. After a drag reorder it moves the welcome pane
 * back to the first position. When the active pane changes, it marks the document of the pane that
 * lost focus as Fixed_Saved.
 */
using Telerik.Windows.Controls.Docking;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.TabControl;
using DravoLio.ViewModels;
using System.Windows.Controls;

namespace DravoLio.Views
{
    /// <summary>
    /// A custom WPF UserControl. 
    /// 这个类是为了控制Editor中Pane的行为
    /// </summary>
    public partial class Editor : UserControl
    {
        public Editor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Scans the panes in display order to find the welcome pane's position.
        /// </summary>
        private void DocumentHostPane_ItemReordered(object sender, ItemReorderedEventArgs e)
        {
            // must be called on the Dispatcher thread.
            var paneCollection = DocumentHostPane.EnumeratePanes();

            int index = 0;
            foreach (var pane in paneCollection)
            {
                if (pane == this.welcomePane)
                {
                    // If the welcome pane is already first, nothing changes. Returning also ends
                    // the scan.
                    if (index == 0) return;

                    // For example, if the welcome pane sits at index 2, it is removed there and
                    // reinserted at 0. The selection is then set to the reorder's old index.
                    DocumentHostPane.Items.RemoveAt(index);
                    DocumentHostPane.Items.Insert(0, this.welcomePane);
                    DocumentHostPane.SelectedIndex = e.OldIndex;
                    return;
                }
                ++index;
            }
        }

        /// <summary>
        /// OldPane is the pane that just lost activation. Panes without content have no document to
        /// update.
        /// </summary>
        private void EditorDocking_ActivePaneChanged(object sender, ActivePangeChangedEventArgs e)
        {
            var
            pane = e.OldPane;
            if (pane == null || pane.Content == null)
            {
                return;
            }

            // The pane content must be a UserControl, otherwise this cast throws. Only view models
            // derived from DocumentViewModelBase are changed.
            var document = ((UserControl)pane.Content).DataContext;
            if (document is DocumentViewModelBase)
            {
                (document as DocumentViewModelBase).DocumentState = DocumentViewModelBase.DocumentPaneState.Fixed_Saved;
            }
        }
    }
}
