/*
 * Prism event whose arguments carry search results as a list of ISearchable items plus an optional
 * expression string. Both can be set only through the constructors.
 */
using System.Collections.Generic;
using Prism.Events;
using Dorroro.Domain.Interfaces;
namespace Dorroro.Gui.Common.Events.Topology
{
    public class ShowSearchResultsEvent : PubSubEvent<ShowSearchResultsEventArgs>
    {
    }

    public class ShowSearchResultsEventArgs
    {
        /// <summary>
        /// Leaves both SearchResults and Expression null. The one-list constructor below also
        /// leaves Expression null.
        /// </summary>
        public ShowSearchResultsEventArgs()
        {

        }

        public ShowSearchResultsEventArgs(IList<ISearchable> searchResults)
        {
            SearchResults = searchResults;
        }

        public ShowSearchResultsEventArgs(IList<ISearchable> searchResults, string expression)
        {
            SearchResults = searchResults;
            Expression = expression;
        }

        public string Expression { get; private set; }

        public IList<ISearchable> SearchResults { get; private set; }
    }
}
