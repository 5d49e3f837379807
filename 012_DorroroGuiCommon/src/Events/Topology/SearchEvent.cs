/*
 * Prism event whose arguments name the current window and can also carry the items to search and a
 * data grid id. The three constructors chain, each one adding a value to the previous.
 */
using System.Collections.Generic;

using Prism.Events;

using Dorroro.Domain.Interfaces;

namespace Dorroro.Gui.Common.Events.Topology
{
    public class SearchEvent : PubSubEvent<SearchEventArgs>
    {
    }

    public class SearchEventArgs
    {
        public SearchEventArgs(string currentWindow)
        {
            CurrentWindow = currentWindow;
            // DataGridId starts as an empty string rather than null, and the overloads without a
            // grid id keep it that way. SearchItems stays null unless it is passed.
            DataGridId = string.Empty;
        }

        public SearchEventArgs(string currentWindow, IEnumerable<ISearchable> searchItems)
            : this(currentWindow)
        {
            SearchItems = searchItems;

        }

        public SearchEventArgs(string currentWindow, IEnumerable<ISearchable> searchItems, string dataGridId)
            : this(currentWindow, searchItems)
        {
            DataGridId = dataGridId;
        }

        public IEnumerable<ISearchable> SearchItems { get; private set; }
        public string CurrentWindow { get; private set; }
        public string DataGridId { get; private set; }


    }
}
