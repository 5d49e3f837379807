/*
 * Keeps focus and keyboard navigation in a help search view. Each time the control's visibility
 * changes, focus moves to the text box. Up and Down pressed in either the text box or the list
 * step the list selection, wrapping at both ends. Every new selection is scrolled into view
 * through ScrollHelper.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Dorroro.Gui.Common.Controls;
using Velteza.UI.Common.Controls;

namespace Dorroro.Gui.Common.WpfControls.Views
{
    public partial class HelpSearchControl
    {
        /// <summary>
        /// Visibility seen at the previous layout pass; comparing it with IsVisible moves focus
        /// only when visibility changes, not on every layout update.
        /// </summary>
        private bool oldVisible;

        public HelpSearchControl()
        {
            InitializeComponent();
            LayoutUpdated += HelpSearchControl_LayoutUpdated;
        }

        private void HelpSearchControl_LayoutUpdated(object sender, System.EventArgs e)
        {
            // True on both show and hide transitions, so focus is requested in either case.
            if (IsVisible != oldVisible)
            {
                EnhancedTextBox.Focus();
            }
            oldVisible = IsVisible;
        }

        private void ListView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listview = (ListView)sender;
            if (listview.SelectedItem != null)
            {
                var index = listview.Items.IndexOf(listview.SelectedItem);
                ScrollHelper.ScrollListViewToItem(listview, index);
            }
        }

        private void EnhancedTextBox_PreviewOnKeyDown(object sender, KeyEventArgs e)
        {
            ListViewKeyboardNavigation(e);
        }

        private void ListView_PreviewOnKeyDown(object sender, KeyEventArgs e)
        {
            ListViewKeyboardNavigation(e);
        }

        private void ListViewKeyboardNavigation(KeyEventArgs e)
        {
            // With no selection IndexOf yields -1, so Down gives 0 (the first item) and Up gives
            // -2, which GetIndex wraps to the last item.
            var selectedIndex = ListView.Items.IndexOf(ListView.SelectedItem);
            var handled = false;
            if (e.Key == Key.Down)
            {
                selectedIndex++;
                handled = true;
            }
            if (e.Key == Key.Up)
            {
                selectedIndex--;
                handled = true;
            }
            if (handled) { ListView.SelectedIndex = GetIndex(ListView.Items.Count, selectedIndex); }

            // Only Up and Down are marked handled, so the text box and list skip their own
            // handling of those keys while other keys pass through.
            e.Handled = handled;
        }

        private int GetIndex(int collectionCount, int desiredIndex)
        {
            int newIndex = desiredIndex;

            // With five items, -1 wraps to 4 and 5 wraps to 0; an empty list always yields 0.
            if (collectionCount <= 0) { return 0; }
            if (desiredIndex < 0) { return collectionCount - 1; }
            if (desiredIndex >= collectionCount) { return 0; }

            return newIndex;
        }

    }
}
