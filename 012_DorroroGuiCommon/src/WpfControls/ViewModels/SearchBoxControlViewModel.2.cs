/*
 * Keeps one search box in step with whichever grid last announced itself through SearchEvent, and
 * remembers a separate search term for each window name. Each SearchEvent replaces the items, grid
 * id and collection view, restores that window's term and runs Search. Search publishes
 * ShowSearchResultsEvent with the view's items and the expression, or with empty arguments when
 * the expression is empty. FilterDevices, exposed through Filter, matches items against the
 * trimmed, lower-cased expression on the grid's visible columns only.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using Microsoft.Practices.Prism.Events;
using Dorroro.Domain.Interfaces;
using Dorroro.Gui.Common.Events.Topology;
using Dorroro.Gui.Common.Extensions;
using Velteza.UI.Common.Commands;
using Velteza.UI.Common.DataGrid.State;
using Velteza.UI.Common.Interfaces;
using Velteza.UI.Common.ViewModels;

namespace Dorroro.Gui.Common.WpfControls.ViewModels
{
    public class SearchBoxControlViewModel : ViewModelBase
    {
        #region Constructor
        public SearchBoxControlViewModel(IEventAggregator eventAggregator, IDataGridManager dataGridManager)
        {
            this.dataGridManager = dataGridManager;
            this.searchTerms = new Dictionary<string, string>();
            this.Filter = this.FilterDevices;
            this.FilterTimer = 700;
            this.Expression = string.Empty;
            this.currentWindow = string.Empty;
            this.eventAggregator = eventAggregator;
            this.eventAggregator.GetEvent<SearchEvent>().Subscribe(this.SetSearchList);
        }
        #endregion Constructor

        #region Fields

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
        private string  currentWindow;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Recomputed on every read, and FilterDevices reads it once per item. Without a grid id,
        /// or when any visible column has a null property path, the list is empty.
        /// </summary>
        public IList<string> AllowedProperties
        {
            get
            {
                var properties = !string.IsNullOrEmpty(this.dataGridId) ?
                    this.dataGridManager.GetDataGridState(this.dataGridId).GetVisibleColumnStatePropertyPaths()
                    : new List<string>();

                return properties.Any(p => p == null) ? new List<string>() : properties;
            }
        }

        private readonly IDataGridManager dataGridManager;
        private string dataGridId;

        public ICommand SearchCommand
        {
            get { return this.searchCommand ?? (this.searchCommand = new RelayCommand(p => this.Search())); }
        }

        public ICommand ClearCommand
        {
            get { return this.clearCommand ?? (this.clearCommand = new RelayCommand(p => this.ClearAll())); }
        }

        public Predicate<object> Filter
        {
            get { return this.filter; }
            set
            {
                this.filter = value;
                this.OnPropertyChanged("Filter");
            }
        }

        public double FilterTimer
        {
            get { return this.filterTimer; }
            set { this.filterTimer = value; OnPropertyChanged("FilterTimer"); }
        }

        public string Expression
        {
            get { return this.expression; }
            set { this.expression = value; this.OnPropertyChanged("Expression"); }
        }

        public IEnumerable<ISearchable> SearchItems
        {
            get { return this.searchItems; }
            set { this.searchItems = value; this.OnPropertyChanged("SearchItems"); }
        }

        public ICollectionView FilteredDevices
        {
            get { return this.filteredDevices; }
            set { this.filteredDevices = value; this.OnPropertyChanged("FilteredDevices"); }
        }

        public bool IsSearched
        {
            get { return this.isSearched; }
            set { this.isSearched = value; this.OnPropertyChanged("IsSearched"); }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Before the first SearchEvent there is no view, so nothing happens, not even storing the
        /// term. Otherwise the term is stored for the current window before the results event is
        /// published.
        /// </summary>
        private void Search()
        {
            if (this.FilteredDevices != null)
            {
                // Cast throws if an item is not ISearchable, because it converts every item rather
                // than skipping any.
                var searchList = this.FilteredDevices.Cast<ISearchable>().ToList();
                searchTerms[currentWindow] = this.Expression;

                if (!string.IsNullOrEmpty(this.Expression))
                {
                    eventAggregator.GetEvent<ShowSearchResultsEvent>()
                        .Publish(new ShowSearchResultsEventArgs(searchList, this.expression));
                    this.IsSearched = true;
                }
                else
                {
                    this.IsSearched = false;
                    eventAggregator.GetEvent<ShowSearchResultsEvent>()
                        .Publish(new ShowSearchResultsEventArgs());
                }
            }
        }

        /// <summary>
        /// The current window's stored term ends up empty, because Clear overwrites the value
        /// stored here.
        /// </summary>
        private void ClearAll()
        {
            searchTerms[currentWindow] = this.Expression;
            this.Clear();
        }

        private void Clear()
        {
            this.Expression = string.Empty;
            this.searchTerms[currentWindow] = this.Expression;
            this.IsSearched = false;
            // Publishing empty arguments is the same signal Search sends for an empty expression.
            eventAggregator.GetEvent<ShowSearchResultsEvent>().Publish(new ShowSearchResultsEventArgs());
        }

        /// <summary>
        /// An empty expression rejects every item. Only spaces are trimmed and the text is
        /// lower-cased invariantly, so "  Pump " is searched as "pump", while tabs are kept.
        /// </summary>
        private bool FilterDevices(object currentObject)
        {
            var accept = false;
            
            if (!string.IsNullOrEmpty(this.Expression))
            { 
                var device = currentObject as ISearchable;
            
                if (device != null)
                {
                    accept = device.Search(
                        this.Expression.ToLowerInvariant().TrimStart(new char[] { ' ' }).TrimEnd(new char[] { ' ' }), AllowedProperties);
                }
            }

            return accept;
        }

        /// <summary>
        /// Null arguments are ignored. When the same window announces itself again, the current
        /// expression is saved for it; when the window changes, the old window keeps whatever term
        /// was last stored. For example, searching "pump" in window A, then switching to a new
        /// window B and back, restores "pump" for A. B starts empty and is registered with an empty
        /// term.
        /// </summary>
        private void SetSearchList(SearchEventArgs args)
        {
            if (args != null)
            {
                // store the list for current window
                // check if the window given as argument was already visited.
                this.SearchItems = args.SearchItems;
                this.dataGridId = args.DataGridId;
                this.collectionViewSource = new CollectionViewSource() { Source = args.SearchItems };
                this.FilteredDevices = this.collectionViewSource.View;
                
                if (this.currentWindow != args.CurrentWindow)
                {
                    this.currentWindow = args.CurrentWindow;
                }
                else
                {
                    this.searchTerms[currentWindow] = this.Expression;
                }

                // Either branch ends in Search, so every SearchEvent publishes results again for
                // the restored term.
                if (this.searchTerms.ContainsKey(this.currentWindow))
                {
                    this.Expression = this.searchTerms[this.currentWindow];
                    this.Search();
                }
                else
                {
                    this.Expression = string.Empty;
                    this.searchTerms[this.currentWindow] = string.Empty;
                    this.Search();
                }
            }
        }

        #endregion Methods
    }
}
