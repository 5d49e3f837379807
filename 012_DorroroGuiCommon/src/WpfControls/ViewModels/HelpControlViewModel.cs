/*
 * Drives the help pane. The pane has a navigation browser (Browser), a content browser
 * (ContentBrowser) and a lazily created search panel model. It works through events on the shared
 * aggregator. NavigateHelpEvent records the current help page, ClosingHelpEvent resets the search,
 * and the close command publishes ToggleHelpEvent. The search model gets three callbacks from
 * here: navigate the content browser, refresh the current page by republishing NavigateHelpEvent,
 * and read the stored page path. IsContentVisible and IsSearchVisible are kept mutually exclusive
 * by their setters. Both browsers are assigned from outside, and the commands check Browser for
 * null.
 */
using System;
using System.IO;
using Prism.Events;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.WpfControls.Views;
using Dorroro.Utilities;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Commands;
using Velteza.UI.Common.Localization;

namespace Dorroro.Gui.Common.WpfControls.ViewModels
{
    public class HelpControlViewModel : ViewModelBase
    {
        private RelayCommand closeCommand;
        private readonly IEventAggregator eventAggregator;
        private RelayCommand backCommand;
        private RelayCommand forwardCommand;
        private RelayCommand contentCommand;
        private bool isContentVisible;
        private bool isSearchVisible;
        private HelpSearchControlViewModel helpSearchControlViewModel;
        private string currentViewHelpPath;
        private readonly string pathToEmptyHtmlFile = Path.Combine(DorroroPath.AppDataSubDirectory, "empty.html");

        public HelpControlViewModel(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
            // Subscribing here means every navigation published anywhere updates
            // currentViewHelpPath, including those this class publishes itself in Refresh.
            this.eventAggregator.GetEvent<NavigateHelpEvent>().Subscribe(GetCurrentViewHelpPage);
            this.eventAggregator.GetEvent<ClosingHelpEvent>().Subscribe(ClosingHelp);
        }

        private void GetCurrentViewHelpPage(NavigateHelpEventArgs obj)
        {
            currentViewHelpPath = obj.Url;
        }

        public RelayCommand CloseCommand
        {
            get
            {
                return closeCommand ?? (closeCommand = new RelayCommand(ToggleHelp));
            }
        }

        public string ContentUri { get; set; }

        public HelpSearchControlViewModel HelpSearchControlViewModel
        {
            get
            {
                // The search model is created on first access and receives method groups, so it
                // always sees the current currentViewHelpPath and the current ContentBrowser.
                return helpSearchControlViewModel ?? (helpSearchControlViewModel = new HelpSearchControlViewModel(NavigateAction, Refresh, GetCurrentPath));
            }
        }

        private string GetCurrentPath()
        {
            return currentViewHelpPath;
        }

        private void Refresh()
        {
            // Republishes the last recorded page only once Browser has loaded something, so pages
            // are not reloaded before the first navigation.
            if (Browser?.Uri != null)
            {
                eventAggregator.GetEvent<NavigateHelpEvent>().Publish(new NavigateHelpEventArgs(GetCurrentPath()));
            }
        }

        private void NavigateAction(string path)
        {
            ContentBrowser.Navigate(path);
        }

        public HelpWebBrowser Browser { get; set; }

        public HelpWebBrowser ContentBrowser { get; set; }

        public RelayCommand BackCommand
        {
            get
            {
                return backCommand ?? (backCommand = new RelayCommand(GoBack, CanGoBack));
            }
        }

        public RelayCommand ForwardCommand
        {
            get
            {
                return forwardCommand ??
                       (forwardCommand = new RelayCommand(GoForward, CanGoForward));
            }
        }

        public RelayCommand ContentCommand
        {
            get
            {
                return contentCommand ??
                       (contentCommand = new RelayCommand(GoHome));
            }
        }

        public bool IsContentVisible
        {
            get => isContentVisible;
            set
            {
                isContentVisible = value;
                OnPropertyChanged(nameof(IsContentVisible));

                // Showing or hiding content drops any active search results and always hides the
                // search panel. It writes the field directly and does not go through the
                // IsSearchVisible setter.
                if (helpSearchControlViewModel.IsSearched)
                {
                    helpSearchControlViewModel.ClearSearch();
                }

                isSearchVisible = false;
OnPropertyChanged(nameof(IsSearchVisible));
            }
        }

        public bool IsSearchVisible
        {
            get => isSearchVisible;
            set
            {
                isSearchVisible = value;
                OnPropertyChanged(nameof(IsSearchVisible));

                // Turning search on hides the content panel. Turning it off clears the search,
                // which does nothing if the expression is already empty.
                if (isSearchVisible)
                {
                    isContentVisible = false;
                    OnPropertyChanged(nameof(IsContentVisible));
                }
                else
                {
                    helpSearchControlViewModel.ClearSearch();
                }
            }
        }

        /// <summary>
        /// CanGoBack and CanGoForward report false until Browser has been assigned, so both
        /// commands stay disabled until then.
        /// </summary>
        private bool CanGoBack(object parameter)
        {
            var result = false;

            if (Browser != null)
            {
                result = Browser.CanGoBack;
            }

            return result;
        }

        private bool CanGoForward(object parameter)
        {
            var result = false;

            if (Browser != null)
            {
                result = Browser.CanGoForward;
            }

            return result;
        }

        private void GoBack(object parameter)
        {
            if (Browser != null && Browser.CanGoBack)
            {
                Browser.GoBack();
            }
        }

        private void GoForward(object parameter)
        {
            if (Browser != null && Browser.CanGoForward)
            {
                Browser.GoForward();
            }
        }

        /// <summary>
        /// Builds a language-specific path from ContentUri. For example, "Help\index.html" with UI
        /// language "de" becomes DorroroAppPath\Help\de\index.html. It navigates only if that file
        /// exists, and only while the content panel is visible.
        /// </summary>
        private void GoHome(object parameter)
        {
            if (Browser != null && IsContentVisible)
            {
                var fileName = Path.GetFileName(ContentUri);
                var directory = Path.GetDirectoryName(ContentUri);

                if (fileName != null && directory != null)
                {
                    var path = Path.Combine(DorroroPath.DorroroAppPath, directory, LanguageManager.Instance.CurrentUICulture.TwoLetterISOLanguageName, fileName);
                    if (File.Exists(path))
                    {
                        ContentBrowser.Navigate(path);
                    }
                }
            }
        }

        private void ToggleHelp(object parameter)
        {
            eventAggregator.GetEvent<ToggleHelpEvent>().Publish(null);
        }

        /// <summary>
        /// Clears the search before hiding the panel. The setter's own ClearSearch call then finds
        /// an empty expression and does nothing.
        /// </summary>
        private void ClosingHelp(object parameter)
        {
            HelpSearchControlViewModel.ClearSearch();
            IsSearchVisible = false;
        }
    }
}
