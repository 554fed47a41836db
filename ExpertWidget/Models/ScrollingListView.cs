/*
 * A WPF ListView that scrolls each newly selected item into view before the base selection-changed
 * handling runs, so the selection never sits off screen.
 */
using System.Windows.Controls;

namespace ExpertWidget.Models
{
    public class ScrollingListView : ListView
    {
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            foreach (object item in e.AddedItems)
            {
                base.ScrollIntoView(item);
            }

            base.OnSelectionChanged(e);
        }
    }
}
