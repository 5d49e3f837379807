/*
 * Backs a search box shared by several windows. A SearchEvent supplies the searchable items, the
 * window name and a data grid id. The items are wrapped in a new collection view, and the search
 * term remembered for that window is restored and applied. Search, Clear and ClearAll publish
 * ShowSearchResultsEvent, either with the matching items and expression or empty to reset.
 * searchTerms maps each window name to its last term. FilterDevices is exposed as Filter and
 * restricts matching to the grid's visible columns through AllowedProperties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using Prism.Events;
using Dorroro.Domain.Interfaces;
using Dorroro.Gui.Common.Events.Topology;
using Dorroro.Gui.Common.Extensions;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Commands;
using Velteza.UI.Common.Interfaces;

namespace Dorroro.Gui.Common.WpfControls.ViewModels
{
    public class SearchBoxControlViewModel : ViewModelBase
    {
        private Predicate<object> filter;
        private double filterTimer;
        private ICommand searchCommand;
        private ICommand clearCommand;
        private IEnumerable<ISearchable> searchItems;
        private readonly IEventAggregator eventAggregator;
        private string expression;
        private ICollectionView filteredDevices;
        private CollectionViewSource collectionViewSource;
        private bool isSearched;
        private readonly Dictionary<string, string> searchTerms;
        private string currentWindow;
        private readonly IDataGridManager dataGridManager;
        private string dataGridId;

        public SearchBoxControlViewModel(IEventAggregator eventAggregator, IDataGridManager dataGridManager)
        {
            this.dataGridManager = dataGridManager;
            searchTerms = new Dictionary<string, string>();
            Filter = FilterDevices;
            // Only stored and exposed here. Nothing in this class reads the value, and it is not
            // given a unit.
            FilterTimer = 700;
            Expression = string.Empty;
            currentWindow = string.Empty;

            this.eventAggregator = eventAggregator;
            this.eventAggregator.GetEvent<SearchEvent>().Subscribe(SetSearchList);
        }

        public ICommand SearchCommand
        {
            get
            {
                return searchCommand ??
                       (searchCommand =
                           new RelayCommand(p => { Search(); }));
            }
        }

        public ICommand ClearCommand
        {
            get
            {
                return clearCommand ??
                       (clearCommand = new RelayCommand(p => { ClearAll(); }));
            }
        }

        public Predicate<object> Filter
        {
            get => filter;
            set
            {
                filter = value;
                OnPropertyChanged(nameof(Filter));

            }
        }

        public double FilterTimer
        {
            get => filterTimer;
            set
            {
                filterTimer = value;
                OnPropertyChanged(nameof(FilterTimer));

            }
        }

        public string Expression
        {
            get => expression;
            set
            {
                expression = value;
                OnPropertyChanged(nameof(Expression));
            }
        }

        public IEnumerable<ISearchable> SearchItems
        {
            get => searchItems;
            set
            {
                searchItems = value;
                OnPropertyChanged(nameof(SearchItems));
            }
        }

        public ICollectionView FilteredDevices
        {
            get => filteredDevices;
            set
            {
                filteredDevices = value;
                OnPropertyChanged(nameof(FilteredDevices));
            }
        }

        public bool IsSearched
        {
            get => isSearched;
            set
            {
                isSearched = value;
                OnPropertyChanged(nameof(IsSearched));
            }
        }

        public IList<string> AllowedProperties
        {
            get
            {
                // Without a data grid id, or without a known grid state, the list is empty. If any
                // visible column path is null, the whole list is replaced with an empty list.
                var dataGridState = string.IsNullOrEmpty(dataGridId)
                    ? null
                    : dataGridManager.GetDataGridState(dataGridId);

                var allProperties = dataGridState?.GetVisibleColumnStatePropertyPaths() ?? new List<string>();
                allProperties = allProperties.Any(p => p == null) ? new List<string>() : allProperties;

                return allProperties;
            }
        }

        private void Search()
        {
            if (FilteredDevices != null)
            {
                var devices = FilteredDevices.Cast<ISearchable>().ToList();
                // The term is stored for the current window even when it is empty, so that window
                // later restores an empty box.
                searchTerms[currentWindow] = Expression;
                if (!string.IsNullOrEmpty(Expression))
                {
                    // Publishes the view's current items with the expression. An empty expression
                    // instead publishes empty arguments, which resets the results.
                    eventAggregator.GetEvent<ShowSearchResultsEvent>().Publish(new ShowSearchResultsEventArgs(devices, expression));
                    IsSearched = true;
                }
                else
                {
                    IsSearched = false;
                    eventAggregator.GetEvent<ShowSearchResultsEvent>().Publish(new ShowSearchResultsEventArgs());
                }
            }
        }

        private void ClearAll()
        {
            // Clear overwrites this entry with an empty string immediately afterwards.
            searchTerms[currentWindow] = Expression;
            Clear();
        }

        private void Clear()
        {
            Expression = string.Empty;
            searchTerms[currentWindow] = Expression;
            IsSearched = false;
            eventAggregator.GetEvent<ShowSearchResultsEvent>().Publish(new ShowSearchResultsEventArgs());
        }

        private bool FilterDevices(object currentObject)
        {
            var result = false;

            if (!string.IsNullOrEmpty(Expression) && currentObject is ISearchable item)
            {
                // The expression is lowercased and only spaces are trimmed from both ends. For
                // example, "  Pump " becomes "pump". Null or empty expressions and items that are
                // not ISearchable never match.
                result = item.Search(Expression.ToLowerInvariant().TrimStart(' ').TrimEnd(' '), AllowedProperties);
            }
            return result;
        }

        private void SetSearchList(SearchEventArgs args)
        {
            if (args != null)
            {
                SearchItems = args.SearchItems;
                dataGridId = args.DataGridId;
                // Each event replaces the collection view with a new one over the supplied items.
                collectionViewSource = new CollectionViewSource
                {
                    Source = args.SearchItems
                };
                FilteredDevices = collectionViewSource.View;

                // When the window is the same, the current expression is saved under it. When the
                // window changes, the old window's entry keeps whatever was last stored for it.
                if (currentWindow != args.CurrentWindow)
                {
                    currentWindow = args.CurrentWindow;
                }
                else
                {
                    searchTerms[currentWindow] = Expression;
                }

                // Example: window A holds "pump" and window B is new. Switching to B clears the
                // box and stores "" for B. Switching back to A restores "pump" and searches again.
                if (searchTerms.ContainsKey(currentWindow))
                {
                    Expression = searchTerms[currentWindow];
                    Search();
                }
                else
                {
                    Expression = string.Empty;
                    searchTerms[currentWindow] = string.Empty;
                    Search();
                }
            }
        }
    }
}
