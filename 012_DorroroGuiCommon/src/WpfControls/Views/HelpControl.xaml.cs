/*
 * Help pane that shows localized help pages in a WebBrowser and follows NavigateHelpEvent messages
 * published through Prism's event aggregator. A request is acted on only when no help search is
 * active, its region equals this control's HelpRegion and the parent control is visible. The last
 * requested URL is kept, so a language change can reload the same page in the new language. On
 * Loaded, the browser and its content host are given to the view model.
 */
using System;
using System.IO;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using Prism.Events;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.WpfControls.ViewModels;
using Dorroro.Utilities;
using Velteza.Common.Interfaces;
using Velteza.UI.Common.Localization;
using Velteza.UI.Common.Services;

namespace Dorroro.Gui.Common.WpfControls.Views
{
    /// <summary>
    /// Interaction logic for HelpControl.xaml
    /// </summary>
    public partial class HelpControl : UserControl
    {
        public static readonly DependencyProperty HelpRegionProperty =
            DependencyProperty.Register("HelpRegionProperty", typeof (string), typeof (HelpControl), new UIPropertyMetadata(string.Empty));

        private readonly IMessageBoxService messageBoxService;
        private readonly HelpControlViewModel viewModel;
        /// <summary>
        /// False until the first navigation. That first navigation sets the view model's ContentUri
        /// directly, and later ones build a localized file path.
        /// </summary>
        private bool isFirst;
        /// <summary>
        /// Last requested help URL, reloaded when the UI language changes.
        /// </summary>
        private string lastUrl;

        /// <summary>
        /// The weak event handlers let the language manager and the browser keep raising events
        /// without holding this control alive.
        /// </summary>
        public HelpControl(HelpControlViewModel viewModel,
                           IEventAggregator eventAggregator,
                           IMessageBoxService messageBoxService,
                           ILanguageManager languageManager)
        {
            this.viewModel = viewModel;
            DataContext = viewModel;
            lastUrl = string.Empty;
            this.messageBoxService = messageBoxService;
            eventAggregator.GetEvent<NavigateHelpEvent>().Subscribe(NavigateHelp);
            InitializeComponent();
            WeakEventManager<ILanguageManager, EventArgs>.AddHandler(languageManager, "LanguageChanged", Instance_LanguageChanged);
            WeakEventManager<WebBrowser, System.Windows.Navigation.NavigationEventArgs>.AddHandler(Browser.Browser, "Navigated", Browser_Navigated);
        }

        public string HelpRegion
        {
            get { return (string) GetValue(HelpRegionProperty); }
            set { SetValue(HelpRegionProperty, value); }
        }

        /// <summary>
        /// A SecurityException raised while navigating is shown as a "help not found" error instead
        /// of being passed on.
        /// </summary>
        public void NavigateHelp(NavigateHelpEventArgs args)
        {
            try
            {
                if (viewModel.HelpSearchControlViewModel.IsSearched)
                {
                    return;
                }

                if (args.Region.Equals(HelpRegion))
                {
                    Focus();
                    Control control = Parent as Control;
                    if (control != null && control.Visibility == Visibility.Visible)
                    {
                        viewModel.HelpSearchControlViewModel.ClearSearch();
                        NavigateToUrl(args.Url);
                    }
                }
            }
            catch (SecurityException)
            {
              messageBoxService.ShowError("Help Not Found", "Help file was not found. Help is not available!\nPlease, report this issue.");
            }
        }

        /// <summary>
        /// On later calls the URL is split and rebuilt under the application folder with the UI
        /// language code. For example, "help/intro.htm" under a German UI becomes
        /// AppPath/help/de/intro.htm, and the browser goes there only if that file exists. An
        /// ArgumentException from the path methods is ignored, but lastUrl has already been
        /// updated.
        /// </summary>
        private void NavigateToUrl(string url)
        {
            try
            {
                lastUrl = url;
                string file = Path.GetFileName(url);
                string directory = Path.GetDirectoryName(url);
                if (file != null && directory != null)
                {
                    if (!isFirst)
                    {
                        isFirst = true;
                        viewModel.ContentUri = url;
                    }
                    else
                    {
                        var path = Path.Combine(DorroroPath.DorroroAppPath, directory, LanguageManager.Instance.CurrentUICulture.TwoLetterISOLanguageName, file);
                        if (File.Exists(path))
                        {
                            Browser.Navigate(path);
                            ContentBrowser.MarkContentElement(path);
                        }
                    }
                }
            }
            catch (ArgumentException)
            {
               
            }
        }

        /// <summary>
        /// Keeps the content marker in step when the browser navigates by itself, for example
        /// through a link.
        /// </summary>
        void Browser_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            ContentBrowser.MarkContentElement(e.Uri.AbsolutePath);
        } 

        /// <summary>
        /// Reloads the last page in the new language, then runs the view model's content command.
        /// </summary>
        private void Instance_LanguageChanged(object sender, EventArgs e)
        {
             NavigateToUrl(lastUrl);
             viewModel.ContentCommand.Execute(null);
        }

        /// <summary>
        /// Unsubscribes itself, so the wiring runs only on the first Loaded event. The browser is
        /// made the child of the content host.
        /// </summary>
        private void HelpControlOnLoaded(object sender, RoutedEventArgs e)
        {
            viewModel.Browser = Browser;
            viewModel.ContentBrowser = ContentBrowser;
            viewModel.ContentBrowser.Child = Browser;
            
            Loaded -= HelpControlOnLoaded;
        }
    }
}
