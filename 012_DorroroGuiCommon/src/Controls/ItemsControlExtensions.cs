using System.Windows;
using System.Windows.Controls;

namespace Dorroro.Gui.Common.Controls
{
    public static class ItemsControlExtensions
    {
        /// <summary>
        /// Scrollt zu einem bestimmten Item.
        /// </summary>
        /// <param name="control">Die ItemsControl, in der gescrollt wird.</param>
        /// <param name="item">Das Item, zu dem gescrollt wird.</param>
        public static void ScrollIntoView(this ItemsControl control, object item)
        {
            // ContainerFromItem gives null when the item has no generated container, for example
            // when it is virtualized or not in the control. Nothing is scrolled then.
            var element = control.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
            if (element != null)
            {
                element.BringIntoView();
            }
        }

        /// <summary>
        /// Scrollt zum letzten Item in der Collection.
        /// </summary>
        /// <param name="control">Die ItemsControl, in der gescrollt wird.</param>
        public static void ScrollIntoView(this ItemsControl control)
        {
            // An empty control has nothing to scroll to. Otherwise the last item is at index count
            // - 1.
            int count = control.Items.Count;
            if (count == 0)
            {
                return;
            }
            object item = control.Items[count - 1];
            control.ScrollIntoView(item);
        }
    }
}
