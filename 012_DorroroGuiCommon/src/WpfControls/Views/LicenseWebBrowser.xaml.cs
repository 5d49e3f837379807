/*
 * Shows a license page in a WPF WebBrowser and takes its address from the bindable UriPath
 * property: a new value that names an existing file is navigated to at once. Navigation, Child
 * forwarding, highlighting and wheel scrolling follow the same pattern as HelpWebBrowser, and
 * Child is typed as a HelpWebBrowser. Only the vertical axis is handled. The wheel handlers scroll
 * the page and move the vertical scrollbar. BrowserSizeChanged sizes that scrollbar from the
 * document body, and dragging it only reads the layout again without scrolling the page.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Navigation;
using mshtml;
using Microsoft.Win32;

namespace Dorroro.Gui.Common.WpfControls.Views
{
    public partial class LicenseWebBrowser : UserControl
    {
        /// <summary>
        /// The default is an empty string, which the change callback ignores, so nothing loads
        /// until a real path is set.
        /// </summary>
        public static readonly DependencyProperty UriPathProperty = DependencyProperty.Register("UriPath", typeof(string), typeof(LicenseWebBrowser), new FrameworkPropertyMetadata(string.Empty, LicenseUriPathPropertyChanged));

        /// <summary>
        /// Loaded document; while it is null, the wheel, highlight and layout handlers do nothing.
        /// </summary>
        private HTMLDocument helpDoc;
        private IHTMLElement2 scrollablePanel;
        private HTMLDocumentEvents2_Event eventHelper;
        /// <summary>
        /// Element that currently has the "current" class, cleared before another one is marked.
        /// </summary>
        private IHTMLElement lastCurrentElement;
        /// <summary>
        /// Container of Browser, disabled at the start of each Navigate call.
        /// </summary>
        private readonly UIElement browserParent;

        public LicenseWebBrowser()
        {
            PreviewMouseWheel += HelpControlPreviewMouseWheel;
            if (Application.Current.MainWindow != null)
            {
                // Subscribes only if a main window already exists when the control is constructed.
                Application.Current.MainWindow.StateChanged += MainWindowStateChanged;
            }
            InitializeComponent();
            // Read after InitializeComponent, because Browser is created there.
            this.browserParent = this.Browser.Parent as UIElement;
        }

        protected static void LicenseUriPathPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // WPF calls this only when the value actually changes, so setting the same path again
            // does not reload it. A value that is not an existing file path, such as a web
            // address, is ignored.
            if (obj is LicenseWebBrowser licenseWebBrowser && !string.IsNullOrEmpty(licenseWebBrowser.UriPath) && File.Exists(licenseWebBrowser.UriPath))
            {
                licenseWebBrowser.Navigate(licenseWebBrowser.UriPath);
            }
        }

        public string UriPath
        {
            get { return (string)this.GetValue(UriPathProperty); }
            set { this.SetValue(UriPathProperty, value); }
        }

        public bool CanGoBack { get { return this.Browser.CanGoBack; } }

        public bool CanGoForward { get { return this.Browser.CanGoForward; } }

        /// <summary>
        /// Help viewer that receives links clicked here; while it is null, links open in this
        /// viewer.
        /// </summary>
        public HelpWebBrowser Child { get; set; }

        public Uri Uri { get; set; }

        public string LastSetPath { get; private set; }

        private void MainWindowStateChanged(object sender, EventArgs e)
        {
            // A window state change alters the visible height, so the vertical range is
            // recomputed.
            BrowserSizeChanged(sender, null);
        }

        private void BrowserNavigated(object sender, NavigationEventArgs e)
        {
            this.Uri = e.Uri;
            // After each navigation, the Child's current page is highlighted again in the newly
            // loaded document.
            this.MarkContentElement(this.Child?.Uri?.AbsoluteUri);
        }

        private void BrowserNavigating(object sender, NavigatingCancelEventArgs e)
        {
            // Addresses containing "http" open in the system browser, and this viewer returns to
            // its last page. With a Child set, other addresses without "docContent" are cancelled,
            // marked and shown in the Child.
            if (e.Uri.AbsoluteUri.Contains("http"))
            {
                Process.Start(e.Uri.AbsoluteUri);
                e.Cancel = true;
                this.Browser.Navigate(this.Uri);
                return;
            }
            if (this.Child != null && e.Uri.AbsoluteUri.Contains("docContent"))
            {
                // A "docContent" address is not cancelled and loads here.
                this.MarkContentElement(this.Child.Uri?.AbsoluteUri);
            }
            if (this.Child != null && !(e.Uri.AbsoluteUri.Contains("docContent")))
            {
                e.Cancel = true;
                this.MarkContentElement(e.Uri.AbsoluteUri);
                this.Child.Navigate(e.Uri.AbsoluteUri);
            }
        }

        public void MarkContentElement(string absoluteUri)
        {
            if (this.helpDoc != null && !string.IsNullOrEmpty(absoluteUri))
            {
                // The element id is the file name without its extension: ".../topics/intro.html"
                // looks up id "intro". If no element matches, the previous highlight stays.
                var name = Path.GetFileNameWithoutExtension(absoluteUri);

                var helpElement = this.helpDoc.getElementById(name);
                if (helpElement != null)
                {
                    if (this.lastCurrentElement != null)
                    {
                        this.lastCurrentElement.className = string.Empty;
                    }
                    helpElement.className = "current";
                    this.lastCurrentElement = helpElement;
                }
            }
        }

        private void HelpControlPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (this.helpDoc != null)
            {
                // A positive delta scrolls up: delta 120 at value 300 scrolls the page to 180 and
                // moves the bar to match.
                this.helpDoc.parentWindow.scroll(0, (int)this.HelpVerticalScrollbar.Value - e.Delta);
                this.HelpVerticalScrollbar.Value = this.HelpVerticalScrollbar.Value - e.Delta;
            }
        }

        public void Navigate(string uri)
        {
            if (this.browserParent != null)
            {
                this.browserParent.IsEnabled = false;
            }
            this.LastSetPath = uri;
            // Without a loaded browser, a previous navigation or a non-empty uri, the address goes
            // straight to Navigate.
            if (this.Browser.IsLoaded && this.Uri != null && !string.IsNullOrEmpty(uri))
            {
                // The part before '#' is matched against the current Uri. If it matches, the page
                // is refreshed before the fragment navigation.
                var absolutePath = uri.Split('#')[0];
                if (this.Uri.AbsoluteUri.Contains(absolutePath))
                {
                    this.Browser.Refresh();
                    this.Browser.Navigate(uri);
                }
                else
                {
                    this.Browser.Navigate(uri);
                }
            }
            else
            {
                this.Browser.Navigate(uri);
            }
        }

        public void GoForward()
        {
            this.Browser.GoForward();
        }

        public void GoBack()
        {
            this.Browser.GoBack();
        }

        private bool EventHelperOnMouseWheel(IHTMLEventObj pEvtObj)
        {
            if (pEvtObj is IHTMLEventObj4 evtObj && this.helpDoc != null)
            {
                // Each step moves half the delta: delta 120 at value 500 targets 440. Only the
                // page target is capped at Maximum; the ScrollBar coerces its own Value.
                var value = Math.Min(this.HelpVerticalScrollbar.Maximum, (int)this.HelpVerticalScrollbar.Value - (int)(evtObj.wheelDelta * 0.5));

                this.helpDoc.parentWindow.scroll(0, (int)value);
                this.HelpVerticalScrollbar.Value = this.HelpVerticalScrollbar.Value - (int)(evtObj.wheelDelta * 0.5);
            }
            // Returning false cancels the browser's own wheel scrolling, so the page and the bar
            // move only through this code.
            return false;
        }

        private void EventHelperOnPropertyChange(IHTMLEventObj pEvtObj)
        {
            // Document property changes can alter the content height, so the vertical range is
            // recomputed.
            BrowserSizeChanged(null, null);
        }

        private void HelpVerticalScrollbarScroll(object sender, ScrollEventArgs e)
        {
            if (this.helpDoc != null)
            {
                // The page is not scrolled here; reading scrollTop again returns the bar to the
                // page's current offset.
                this.BrowserSizeChanged(null, null);
            }
        }

        private void BrowserSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A null anywhere in the parentWindow, document or body chain ends the update
            // silently, and the scrollbar keeps its old range.
            try
            {
                if (this.scrollablePanel != null && this.helpDoc != null)
                {
                    HelpVerticalScrollbar.Value = (int)this.helpDoc.parentWindow.document.body.getAttribute("scrollTop", 0);
                    var scrollHeight = ((IHTMLElement2)this.helpDoc.body).scrollHeight;
                    var scrollWidth = ((IHTMLElement2)this.helpDoc.body).scrollWidth;

                    this.HelpVerticalScrollbar.ViewportSize = this.Browser.ActualHeight;
                    // Content height minus visible height minus SmallChange: 1200 - 400 - 1 gives
                    // a Maximum of 799. Content that fits gives zero or less, and the bar
                    // collapses.
                    this.HelpVerticalScrollbar.Maximum = scrollHeight - this.Browser.ActualHeight - this.HelpVerticalScrollbar.SmallChange;
                    this.HelpVerticalScrollbar.Visibility = this.HelpVerticalScrollbar.Maximum > 0 ? Visibility.Visible : Visibility.Collapsed;

                    HelpVerticalScrollbar.UpdateLayout();
                }
            }
            catch (NullReferenceException)
            {
            }
        }

        private void HelpControlOnLoaded(object sender, RoutedEventArgs e)
        {
            // Detaching before attaching means a repeated Loaded event leaves exactly one
            // subscription for each handler.
            this.Browser.Navigating -= this.BrowserNavigating;
            this.Browser.Navigated -= this.BrowserNavigated;
            this.Browser.LoadCompleted -= BrowserLoadCompleted;
            this.Browser.SizeChanged -= BrowserSizeChanged;

            this.Browser.Navigating += this.BrowserNavigating;
            this.Browser.Navigated += this.BrowserNavigated;
            this.Browser.LoadCompleted += BrowserLoadCompleted;
            this.Browser.SizeChanged += BrowserSizeChanged;
        }
    }
}
