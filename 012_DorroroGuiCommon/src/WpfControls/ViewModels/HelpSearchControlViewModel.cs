/*
 * Runs full-text searches over the localized help HTML files and exposes the grouped hits to the
 * help panel. Assigning Expression starts Search. Search builds search expressions, runs
 * SearchHelpManager on a worker thread and, if no newer search has started meanwhile, replaces
 * SearchResults. Replacing SearchResults rebuilds the grouped view and auto-selects a hit.
 * Selecting a hit highlights it and calls the navigate callback. The refresh callback reloads the
 * current page after highlights or results change. searchVersion is the shared counter that
 * discards stale results, and a language change rebuilds the manager for the new help folder.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using Dorroro.Gui.Common.HelpSearch;
using Dorroro.Gui.Common.Properties;
using Dorroro.Utilities;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Commands;
using Velteza.UI.Common.Localization;
using Velteza.UI.Common.Utils.Extensions;

namespace Dorroro.Gui.Common.WpfControls.ViewModels
{
    public class HelpSearchControlViewModel : ViewModelBase
    {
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
        private readonly Action<string> navigateToAction;
        private readonly Func<string> getCurrentPath;
        /// <summary>
        /// Working folder passed to SearchHelpManager. The constructor creates it if it does not
        /// exist.
        /// </summary>
        private DirectoryInfo tempPath = new DirectoryInfo(Path.Combine(DorroroPath.AppDataSubDirectory, "HelpTemp"));
        private readonly Action refresh;
        /// <summary>
        /// The help folder depends on the UI language code, for example CoreModules\Help\en. It is
        /// therefore recomputed when the language changes.
        /// </summary>
        private DirectoryInfo helpPath = new DirectoryInfo(Path.Combine(DorroroPath.DorroroAppPath, "CoreModules\\Help", LanguageManager.Instance.CurrentUICulture.TwoLetterISOLanguageName));
        private readonly SearchExpressionBuilder expressionBuilder;
        private SearchHelpManager searchHelpManager;

        public HelpSearchControlViewModel(Action<string> navigateToAction, Action refresh, Func<string> getCurrentPath)
        {
            this.navigateToAction = navigateToAction;
            this.getCurrentPath = getCurrentPath;
            this.refresh = refresh;
            expressionBuilder = new SearchExpressionBuilder();
            searchHelpManager = new SearchHelpManager(helpPath, tempPath);
            if (!tempPath.Exists)
            {
                tempPath.Create();
            }

            SearchResults = new ObservableCollection<HtmlSearchResult>();
            // On a language change, the current search is cleared first. A new manager is then
            // built so later searches read the help files of the new language.
            LanguageManager.Instance.LanguageChanged += (s, e) =>
            {
                ClearSearch();
                tempPath = new DirectoryInfo(Path.Combine(DorroroPath.AppDataSubDirectory, "HelpTemp"));
                helpPath = new DirectoryInfo(Path.Combine(DorroroPath.DorroroAppPath, "CoreModules\\Help", LanguageManager.Instance.CurrentUICulture.TwoLetterISOLanguageName));
                searchHelpManager = new SearchHelpManager(helpPath, tempPath);
            };
        }

        public RelayCommand SearchCommand
        {
            get
            {
                return searchCommand ??
                       (searchCommand =
                           new RelayCommand(async p => { await Search().ConfigureAwait(false); }));
            }
        }

        public RelayCommand ClearCommand
        {
            get
            {
                return clearCommand ??
                       (clearCommand = new RelayCommand(p => ClearSearch()));
            }
        }

        /// <summary>
        /// Every assignment starts a search. ClearSearch sets this to empty, which re-enters Search
        /// through the empty branch. That branch clears the results without calling ClearSearch
        /// again.
        /// </summary>
        public string Expression
        {
            get => expression;
            // Search runs synchronously until its first await. This means the empty case finishes
            // completely before PropertyChanged is raised here.
            set
            {
                expression = value;
                SearchWithMaxTime();
                OnPropertyChanged(nameof(Expression));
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

        public bool ShowInfoText
        {
            get => showInfoText;
            set
            {
                showInfoText = value;
                OnPropertyChanged(nameof(ShowInfoText));
            }
        }

        public string InfoText
        {
            get => infoText;
            set
            {
                infoText = value;
                OnPropertyChanged(nameof(InfoText));
            }
        }
        /// <summary>
        /// A non-null hit is highlighted before navigation, so the page opens with the highlight in
        /// place. Assigning null only raises the change.
        /// </summary>
        public HtmlSearchResult SelectedResult
        {
            get => selectedResult;
            set
            {
                selectedResult = value;
                if (selectedResult != null)
                {
                    searchHelpManager.HighlightSelectedResult(selectedResult);
                    navigateToAction.Invoke(selectedResult.Address);
                }

                OnPropertyChanged(nameof(SelectedResult));
            }
        }

        public ObservableCollection<HtmlSearchResult> SearchResults
        {
            get => searchResults;
            set
            {
                searchResults = value;
                if (searchResults != null)
                {
                    // A new ListCollectionView grouped by Header is created for each new
                    // collection. Clearing the existing collection does not replace the view.
                    SearchResultsView = new ListCollectionView(SearchResults)
                    {
                        GroupDescriptions =
                         {
                             new PropertyGroupDescription(nameof(HtmlSearchResult.Header))
                         }
                    };

                    var currentPath = getCurrentPath.Invoke();
                    if (!string.IsNullOrEmpty(currentPath))
                    {
                        // A path containing '#' keeps the previously remembered file name.
                        // Otherwise the file name is taken from the path, for example
                        // "C:\Help\de\intro.html" gives "intro.html".
                        lastFile = currentPath.Contains('#') ? lastFile : new FileInfo(currentPath).Name;
                        // Prefers a hit in the page currently shown. If there is none, it falls
                        // back to the hit with the lowest HeaderNumber. An empty result set
                        // selects nothing.
                        var result =
                         SearchResults.FirstOrDefault(
                             sr => lastFile != null && sr.File.Contains(lastFile)) ?? SearchResults.OrderBy(s => s.HeaderNumber)
                             .FirstOrDefault();
                        if (result != null)
                        {
                            SelectedResult = result;
                        }
                    }
                }

                OnPropertyChanged(nameof(SearchResults));
            }
        }


        public ICollectionView SearchResultsView
        {
            get => searchResultsView;
            set
            {
                searchResultsView = value;
                OnPropertyChanged(nameof(SearchResultsView));
            }
        }

        private void SearchWithMaxTime()
        {
            var task = Search();
            Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(1))).ConfigureAwait(false);
        }

        private async Task Search()
        {
            // An empty or null expression counts as a clear. Incrementing searchVersion still
            // makes any running search drop its results when it finishes.
            if (string.IsNullOrEmpty(Expression))
            {
                searchVersion++;
                searchHelpManager.DeleteCss();
                if (SelectedResult != null)
                {
                    searchHelpManager.DeleteCss();
                }
                SearchResults?.Clear();
                ClearFlags();
                refresh.Invoke();
            }
            else
            {
                ClearFlags();

                // Each search takes a new version number. For example, typing "pu" gives version 1
                // and then "pum" gives version 2. When search 1 finishes, 1 != 2, so its results
                // are discarded.
                var version = ++searchVersion;
                var expressions = expressionBuilder.Build(Expression).ToList();
                // ConfigureAwait(true) resumes on the captured context. When the search starts on
                // the UI thread, SearchResults and its view are therefore replaced there.
                var results = await Task.Run(() => searchHelpManager.SearchInHelp(expressions).ToObservableCollection())
                                        .ConfigureAwait(true);
                if (version != searchVersion)
                {
                    return;
                }
                SearchResults = results;
                SetFlags();
            }
        }

        public void ClearSearch()
        {
            // Does nothing if the expression is already empty. Otherwise the Expression setter
            // runs the empty branch of Search, and the remaining lines repeat that clean-up.
            if (!string.IsNullOrEmpty(Expression))
            {
                Expression = string.Empty;
                SearchResults?.Clear();
                ClearFlags();
                searchHelpManager.DeleteCss();
                refresh.Invoke();
            }
        }

        private void ClearFlags()
        {
            IsSearched = false;
            ShowInfoText = false;
        }

        private void SetFlags()
        {
            IsSearched = true;
            // Shows the too-short notice instead of the no-results notice for expressions under
            // three characters. For example, "ab" triggers it unless the UI language is Chinese
            // ("zh").
            if (Expression.Length < 3 && !CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.Equals("zh", StringComparison.InvariantCultureIgnoreCase))
            {
                ShowInfoText = true;
                InfoText = Resources.Msg_DorroroGuiCommon_WpfControls_ViewModels_HelpSearchControl_TooShort;
                refresh.Invoke();
                return;
            }

            // Reached only for expressions of three or more characters, or any length under
            // Chinese, when the result set is empty.
            if (!SearchResults.Any())
            {
                ShowInfoText = true;
                InfoText = Resources.Msg_DorroroGuiCommon_WpfControls_ViewModels_HelpSearchControl_NoResults;
                refresh.Invoke();
            }
        }
    }
}
