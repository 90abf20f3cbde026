/*
 * When a drag-and-drop on the attached list box finishes, collects the string items of the drag
 * source collection in their current order and hands them to the CategoricalCovariencePojo held in
 * the list box's Tag.
 */
using System.Linq;
using DravoLio.ViewModels;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop.Behaviors;

namespace DravoLio.Views.Behaviors
{
    public class CategoricalCovarienceListBoxDragDropBehavior : ListBoxDragDropBehavior
    {
        public override void Drop(DragDropState state)
        {
            base.Drop(state);
        }
        public override void DragDropCompleted(DragDropState state)
        {
            base.DragDropCompleted(state);
            if (this.ListBox != null && this.ListBox.Tag is CategoricalCovariencePojo) {
                // OfType skips any item that is not a string, so only strings reach
                // ChangerParamsOrder.
                string[] paramters = state.SourceItemsSource.OfType<string>().ToArray();
                (this.ListBox.Tag as CategoricalCovariencePojo).ChangerParamsOrder(paramters);
            }
        }

        public RadListBox ListBox
        {
            get;
            set;
        }

    }
}
