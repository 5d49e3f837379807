/*
 * Runs a text search over the help pages for the current UI language and drives navigation in a
 * host view through the three delegates it is given. Setting Expression starts Search, which
 * builds search expressions and runs SearchHelpManager on a worker thread. If no newer search
 * began meanwhile, Search stores the results, and the SearchResults setter groups them by Header
 * and selects the one for the page currently shown. Selecting a result highlights it and navigates
 * to its address, while clearing deletes the highlight CSS and calls the host's refresh. A
 * language change clears the search and rebuilds the paths and the manager.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using Dorroro.Gui.Common.HelpSearch;
using Dorroro.Gui.Common.Properties;
using Dorroro.Utilities;
using Dorroro.Utilities.Extensions;
using Velteza.Services.Localization;
using Velteza.UI.Common.Commands;
using Velteza.UI.Common.ViewModels;

namespace Dorroro.Gui.Common.WpfControls.ViewModels
{
    public class HelpSearchControlViewModel : ViewModelBase
    {
        #region Constructors

        /// <summary>
        /// Field initializers run before this body, so tempPath and helpPath already point at the
        /// temp folder and the language folder when the manager is built.
        /// </summary>
        public HelpSearchControlViewModel(Action<string> navigateToAction, Action refresh, Func<string> getCurrentPath)
        {
            this.navigateToAction = navigateToAction;
            this.getCurrentPath = getCurrentPath;
            this.refresh = refresh;

            this.expressionBuilder = new SearchExpressionBuilder();
            this.searchHelpManager = new SearchHelpManager(this.helpPath, this.tempPath);

            if (!(this.tempPath.Exists))
            {
                this.tempPath.Create();
            }

            // At construction the collection is empty, so the setter builds the grouped view but
            // finds no result to select.
            this.SearchResults = new ObservableCollection<HtmlSearchResult>();

            // ClearSearch runs first so the old manager deletes its CSS before it is replaced by a
            // manager for the new language folder.
            LanguageManager.Instance.LanguageChanged += (s, e) =>
            {
                this.ClearSearch();
                this.tempPath = new DirectoryInfo(Path.Combine(DorroroPath.AppDataSubDirectory, @"HelpTemp"));
                this.helpPath =
                    new DirectoryInfo(
                        Path.Combine(
                            DorroroPath.DorroroAppPath,
                            @"CoreModules\Help",
                            LanguageManager.Instance.CurrentUICulture.TwoLetterISOLanguageName));
                this.searchHelpManager = new SearchHelpManager(this.helpPath, this.tempPath);
            };
        }

        #endregion Constructors

        #region private Fields

        private RelayCommand searchCommand;
        private RelayCommand clearCommand;

        private string expression;
        private HtmlSearchResult selectedResult;
        private ObservableCollection<HtmlSearchResult> searchResults;
        private ICollectionView searchResultsView;

        private bool isSearched;
        private bool showInfoText;
        private string infoText;
        private string lastFile;
        private int searchVersion;

        private DirectoryInfo tempPath = new DirectoryInfo(Path.Combine(DorroroPath.AppDataSubDirectory, @"HelpTemp"));
        /// <summary>
        /// For example, a German UI gives CoreModules\Help\de under the application path.
        /// </summary>
        private DirectoryInfo helpPath = new DirectoryInfo(Path.Combine(DorroroPath.DorroroAppPath, @"CoreModules\Help", LanguageManager.Instance.CurrentUICulture.TwoLetterISOLanguageName));
        
        private readonly Action<string> navigateToAction;
        private readonly Func<string> getCurrentPath;
        private readonly Action refresh;
        private readonly SearchExpressionBuilder expressionBuilder;
        private SearchHelpManager searchHelpManager;

        #endregion private Fields
         
        #region Public Properties

        public RelayCommand SearchCommand
        {
            get
            {
                return this.searchCommand
                ?? (this.searchCommand =
                    new RelayCommand(
                        p =>
                        {
                            this.Search();
                        }));
            }
        }

        public RelayCommand ClearCommand
        {
            get
            {
                return this.clearCommand
                       ?? (this.clearCommand =
                           new RelayCommand(
                               p =>
                               {
                                   this.ClearSearch();
                               }));
            }
        }

        public string Expression
        {
            get
            {
                return this.expression;
            }

            // Each assignment runs Search before raising the change. An empty value leads Search
            // into ClearSearch, which sees the empty Expression and does not assign it again, so
            // the recursion ends there.
            set
            {
                this.expression = value;
                this.Search();
                this.OnPropertyChanged("Expression");
            }
        }

        public bool IsSearched
        {
            get
            {
                return isSearched;
            }
            set
            {
                isSearched = value;
                OnPropertyChanged("IsSearched");
            }
        }

        public bool ShowInfoText
        {
            get
            {
                return showInfoText;
            }
            set
            {
                showInfoText = value;
                OnPropertyChanged("ShowInfoText");
            }
        }

        public string InfoText
        {
            get
            {
                return infoText;
            }
            set
            {
                infoText = value;
                OnPropertyChanged("InfoText");
            }
        }

        /// <summary>
        /// Gets or sets the result of the search
        /// </summary>
        public HtmlSearchResult SelectedResult
        {
            get
            {
                return this.selectedResult;
            }
            set
            {
                this.selectedResult = value;

                // A null selection only raises the change. A non-null result first gets its
                // highlight, and then the host navigates to its address.
                if (this.selectedResult != null)
                {
                    this.searchHelpManager.HighlightSelectedResult(selectedResult);
                    this.navigateToAction(selectedResult.Address);
                }

                this.OnPropertyChanged("SelectedResult");
            }
        }

        public ObservableCollection<HtmlSearchResult> SearchResults
        {
            get
            {
                return this.searchResults;
            }
            set
            {
                this.searchResults = value;

                if (this.searchResults != null)
                {
                    this.SearchResultsView = new ListCollectionView(this.SearchResults) { GroupDescriptions = { new PropertyGroupDescription("Header") } };
                    var address = getCurrentPath();

                    if (!string.IsNullOrEmpty(address))
                    {
                        // An address containing '#' keeps the previous file name; any other
                        // address gives its file name, so C:\Help\en\setup.htm gives setup.htm.
                        // The first result whose File contains that name is chosen, otherwise the
                        // one with the lowest HeaderNumber, and selecting it navigates there.
                        this.lastFile = address.Contains('#') ? lastFile : new FileInfo(address).Name;
                        var result = this.SearchResults.FirstOrDefault(sr => lastFile != null && sr.File.Contains(lastFile)) ?? this.SearchResults.OrderBy(s => s.HeaderNumber).FirstOrDefault();

                        if (result != null)
                        {
                            this.SelectedResult = result;
                        }
                    }
                }

                this.OnPropertyChanged("SearchResults");
            }
        }

        public ICollectionView SearchResultsView
        {
            get
            {
                return this.searchResultsView;
            }
            set
            {
                this.searchResultsView = value;
                OnPropertyChanged("SearchResultsView");
            }
        }
        #endregion Public Properties

        #region Public Methods

        private async void Search()
        {
            // Each call takes a new number, and after the await a result whose number is no longer
            // current is dropped. Typing "pu" and then "pum" gives versions 1 and 2; if version 1
            // finishes last, its results are discarded.
            var version = ++this.searchVersion;

            if (string.IsNullOrEmpty(this.Expression))
            {
                // The highlight CSS is deleted and, when a result is selected, the host navigates
                // to that result's address again before the search is cleared.
                this.searchHelpManager.DeleteCss();
                
                if (this.SelectedResult != null)
                {
                    this.searchHelpManager.DeleteCss();
                    this.navigateToAction(this.SelectedResult.Address);
                }

                this.ClearSearch();
            }
            else
            {
                // Hides the previous info text and searched state while the new search runs.
                this.ClearFlags();

                // Materialized on the calling thread, so the worker receives a finished list.
                var expressions = this.expressionBuilder.Build(this.Expression).ToList();

                // The code after the await resumes on the captured WPF context, so the results are
                // assigned on the UI thread.
                var searchResultList = await Task.Run(() => this.searchHelpManager.SearchInHelp(expressions).ToObservableCollection());

                if (version != this.searchVersion)
                {
                    return;
                }
                
                this.SearchResults = searchResultList;
                this.SetFlags();
            }
        }

        /// <summary>
        /// Handles the actions related to the Clear button command
        /// </summary>
        public void ClearSearch()
        {
            if (!string.IsNullOrEmpty(this.Expression))
            {
                this.Expression = string.Empty;
            }

            // The existing collection is emptied rather than replaced, so the grouped view built
            // over it stays in place.
            this.SearchResults?.Clear();
            this.ClearFlags();

           this.searchHelpManager.DeleteCss();
           this.refresh();
        }

        private void ClearFlags()
        {
            this.IsSearched = false;
            this.ShowInfoText = false;
        }

        private void SetFlags()
        {
            this.IsSearched = true;

            // This check is fine for latin alphabets because they are words-based. For Chinese
            // characters are symbols in lexicology, so a symbol should suffice for a search, whereas
            // all Latin characters alone dont mean anything.

            if (this.Expression.Length < 3 && !System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.Equals("zh", StringComparison.InvariantCultureIgnoreCase))
            {
                // A two-letter expression such as "ab" in an English UI lands here even when
                // results exist, so the too-short message takes precedence over the no-results
                // one. Both branches call refresh so the host updates.
                this.ShowInfoText = true;
                this.InfoText = Resources.Msg_DorroroGuiCommon_WpfControls_ViewModels_HelpSearchControl_TooShort;
                this.refresh();
            }
            else if (!this.SearchResults.Any())
            {
                this.ShowInfoText = true;
                this.InfoText = Resources.Msg_DorroroGuiCommon_WpfControls_ViewModels_HelpSearchControl_NoResults;
                this.refresh();
            }

            
        }
        #endregion Public Methods
    }
}
