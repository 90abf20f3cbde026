/*
 * After a drag-and-drop on the bound list box completes, copies the list's order into each item's
 * parent RandomArray by clearing it and refilling it from the
 * ObservableCollection<VarianceStructurePojo> used as ItemsSource.
 */
using DravoLio.ViewModels;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop.Behaviors;

namespace DravoLio.Views.Behaviors
{
    public class RandomVarianceStructureListBoxDragDropBehavior : ListBoxDragDropBehavior
    {
      
        public override void DragDropCompleted(DragDropState state)
        {
            base.DragDropCompleted(state);
            if (this.ListBox != null && this.ListBox.ItemsSource is ObservableCollection<VarianceStructurePojo>) {
                var varianceStructures = this.ListBox.ItemsSource as ObservableCollection<VarianceStructurePojo>;
                for (int i = 0; i < varianceStructures.Count; i++) {
                    var parentRandomVarianceStructure = varianceStructures[i].GetRandomVarianceStructureParent();
                    var varianceStructure = varianceStructures[i].VarianceStruct;
                    if (parentRandomVarianceStructure != null && parentRandomVarianceStructure.RandomArray != null) {
                        // Only index 0 clears, and only when that item has a parent with a
                        // non-null RandomArray; later items just append their VarianceStruct. When
                        // all items share one parent, this rebuilds its array in list order, but a
                        // skipped first item leaves the old entries in place.
                        if (i == 0) {
                            parentRandomVarianceStructure.RandomArray.Clear();
                        }
                        parentRandomVarianceStructure.RandomArray.Add(varianceStructure);
                    }
                }
            }
        }

        public RadListBox ListBox
        {
            get;
            set;
        }

    }
}
