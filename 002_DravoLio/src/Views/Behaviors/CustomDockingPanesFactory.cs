/*
 * Routes newly added docking panes by their Tag: a pane whose Tag text appears in the name of an
 * existing split item's control is added straight into that item, if it is a RadPaneGroup, and any
 * other pane gets the base placement. Removal is skipped for panes whose header contains an
 * asterisk.
 */
using System;
using System.Linq;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;

namespace DravoLio.Views.Behaviors
{
    public class CustomDockingPanesFactory : DockingPanesFactory
    {
        protected override void AddPane(RadDocking radDocking, RadPane pane)
        {

            if (pane.Tag != null)
            {
                var paneTag = pane.Tag.ToString();
                // The first split item whose control name contains the tag text wins. For example,
                // tag "Left" matches a control named "LeftGroup". If that item is not a
                // RadPaneGroup, the cast gives null.
                var parent = radDocking.SplitItems.ToList().FirstOrDefault(i => i.Control.Name.Contains(paneTag)) as RadPaneGroup;
                if (parent != null)
                {
                    parent.Items.Add(pane);
                    return;
                }
                else
                {
                    base.AddPane(radDocking, pane);
                    return;
                }
            }

            base.AddPane(radDocking, pane);
        }

        protected override void RemovePane(RadPane pane)
        {
            var header = pane.Header as string;
            // When the header contains "*", the base removal is not called and the pane stays.
            if (!header.Contains("*"))
            {
                base.RemovePane(pane);
            }
        }
    }
}
