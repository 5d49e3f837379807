/*
 * Hosts the help page browser and opens help pages in response to NavigateHelpEvent messages that
 * name this control's HelpRegion. The first request hands its URL to the view model as ContentUri.
 * Later requests resolve a language-specific file under the application path and load it into
 * Browser, marking the matching entry in ContentBrowser. The last requested URL is stored so a
 * language change can reload the same page in the new language and rerun the view model's content
 * command. On first load the control hands both browser controls to the view model and links them
 * so contents clicks reach the page browser.
 */
using System;
using System.IO;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Practices.Prism.Events;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Properties;
using Dorroro.Gui.Common.Services;
using Dorroro.Gui.Common.WpfControls.ViewModels;
using Dorroro.Utilities;
using Velteza.Services.Localization;

namespace Dorroro.Gui.Common.WpfControls.Views
{
    public partial class HelpControl : UserControl 
    {
        /// <summary>
        /// Dependency property behind HelpRegion, with an empty string as its default; a
        /// NavigateHelpEvent is acted on only when its Region equals this value.
        /// </summary>
        public static readonly DependencyProperty HelpRegionProperty =
            DependencyProperty.Register("HelpRegionProperty", typeof(string), typeof(HelpControl),
                new UIPropertyMetadata(string.Empty));

        private readonly IMessageBoxService messageBoxService;
        private readonly HelpControlViewModel viewModel;
        /// <summary>
        /// False until the first NavigateToUrl call with a usable URL; that call goes through
        /// ContentUri, and every later one goes through the file lookup.
        /// </summary>
        private bool isFirst;
        private string lastUrl;

        public HelpControl(HelpControlViewModel viewModel, IEventAggregator eventAggregator, IMessageBoxService messageBoxService)
        {
            this.viewModel = viewModel;
            this.DataContext = viewModel;

            this.lastUrl = string.Empty;

            this.messageBoxService = messageBoxService;

            eventAggregator.GetEvent<NavigateHelpEvent>().Subscribe(this.NavigateHelp);

            this.InitializeComponent();

            WeakEventManager<LanguageManager, EventArgs>.AddHandler(LanguageManager.Instance, "LanguageChanged", this.Instance_LanguageChanged);
            WeakEventManager<WebBrowser, NavigationEventArgs>.AddHandler(this.Browser.Browser, "Navigated", this.Browser_Navigated);
        }

        public string HelpRegion
        {
            get { return (string)this.GetValue(HelpRegionProperty); }
            set { this.SetValue(HelpRegionProperty, value); }
        }
        
        /// <summary>
        /// Requests are ignored while a help search result is being shown. They are also ignored
        /// when the parent is not a visible Control. Otherwise any search is cleared before
        /// navigating. A SecurityException raised on the way is reported in an error box.
        /// </summary>
        public void NavigateHelp(NavigateHelpEventArgs args)
        {
            try
            {
                if (viewModel.HelpSearchControlViewModel.IsSearched)
                {
                    return;
                }

                if (args.Region.Equals(this.HelpRegion))
                {
                    this.Focus();
                    Control parent = this.Parent as Control;

                    if (parent != null && parent.Visibility == Visibility.Visible)
                    {
                        this.viewModel.HelpSearchControlViewModel.ClearSearch();
                        this.NavigateToUrl(args.Url);
                    }
                }
            }
            catch (SecurityException)
            {
                this.messageBoxService.ShowError("Help Not Found", "Help file was not found. Help is not available!\nPlease, report this issue.");
            }
        }

        private void NavigateToUrl(string url)
        {
            try
            {
                // Stored before validation so that Instance_LanguageChanged can replay even a URL
                // that could not be resolved.
                this.lastUrl = url;

                string file = Path.GetFileName(url);
                string path = Path.GetDirectoryName(url);

                if (file != null && path != null)
                {
                    if (!this.isFirst)
                    {
                        this.isFirst = true;

                        this.viewModel.ContentUri = url;
                    }
                    else
                    {
                        // For example, url "help/ports.htm" with language "de" resolves to
                        // DorroroAppPath\help\de\ports.htm. A missing file is silently ignored,
                        // and so is an ArgumentException from a malformed path.
                        string fullHelpFilePath = Path.Combine(DorroroPath.DorroroAppPath, path, LanguageManager.Instance.CurrentUICulture.TwoLetterISOLanguageName, file);
                        
                        if (File.Exists(fullHelpFilePath))
                        {
                            this.Browser.Navigate(fullHelpFilePath);
                            this.ContentBrowser.MarkContentElement(fullHelpFilePath);
                        }
                    }
                }
            }
            catch (ArgumentException)
            {
            }
        }

        /// <summary>
        /// Keeps the contents highlight in step with pages reached by links inside the page
        /// browser, not only with pages opened through NavigateToUrl.
        /// </summary>
        private void Browser_Navigated(object sender, NavigationEventArgs e)
        {
            this.ContentBrowser.MarkContentElement(e.Uri.AbsolutePath);
        }

        private void Instance_LanguageChanged(object sender, EventArgs e)
        {
            this.NavigateToUrl(this.lastUrl);
            this.viewModel.ContentCommand.Execute(null);
        }

        /// <summary>
        /// Runs once, because it removes itself from Loaded. Setting ContentBrowser.Child makes the
        /// contents browser forward its non-docContent links to the page browser.
        /// </summary>
        private void HelpControlOnLoaded (object sender, RoutedEventArgs e)
        {
            this.viewModel.Browser = this.Browser;
            this.viewModel.ContentBrowser = this.ContentBrowser;
            this.viewModel.ContentBrowser.Child = this.Browser;

            this.Loaded -= this.HelpControlOnLoaded;
        }
    }
}
