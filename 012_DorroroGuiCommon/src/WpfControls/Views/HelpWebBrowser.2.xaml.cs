/*
 * Wraps a WPF WebBrowser showing help HTML. External http links go to the system browser. A
 * browser with a Child acts as the contents pane: docContent links stay in it and other links are
 * cancelled and opened in the Child. Custom WPF scrollbars replace the page's own scrolling: wheel
 * and scrollbar input scrolls the MSHTML window, and BrowserSizeChanged sizes the bars from the
 * document's scroll extent. MarkContentElement gives the contents entry for the current page the
 * CSS class "current". The methods that touch the document do nothing while helpDoc is null.
 */
using System;
using System.Diagnostics;
using System.IO;
using static System.Math;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Navigation;
using MSHTML;

namespace Dorroro.Gui.Common.WpfControls.Views
{
    public partial class HelpWebBrowser : UserControl
    {
        private HTMLDocument helpDoc;
        private IHTMLElement2 scrollablePanel;
        private HTMLDocumentEvents2_Event eventHelper;
        /// <summary>
        /// Element currently holding the "current" class, so the mark can be moved and only one
        /// entry is highlighted at a time.
        /// </summary>
        private IHTMLElement lastCurrentElement;
        /// <summary>
        /// Captured after InitializeComponent, since Browser exists only then; Navigate disables it
        /// at the start of each navigation.
        /// </summary>
        private readonly UIElement browserParent;

        public HelpWebBrowser()
        {
            this.PreviewMouseWheel += HelpControlPreviewMouseWheel;

            // The state-change handler is attached only when a main window already exists at
            // construction time; it resizes the scrollbars when the window is maximized or
            // restored.
            if (Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.StateChanged += MainWindowStateChanged;
            }

            InitializeComponent();
            browserParent = Browser.Parent as UIElement;
        }

        public event EventHandler IsNavigated;

        public bool CanGoBack
        {
            get
            {
                return this.Browser.CanGoBack;
            }
        }

        public bool CanGoForward
        {
            get
            {
                return this.Browser.CanGoForward;
            }
        }

        public HelpWebBrowser Child { get; set; }

        public Uri Uri { get; set; }

        public string LastSetPath { get; private set; }

        private void MainWindowStateChanged(object sender, EventArgs e)
        {
            this.BrowserSizeChanged(sender, null);
        }

        private void BrowserNavigated(object sender, NavigationEventArgs e)
        {
            this.Uri = e.Uri;

            this.MarkContentElement(this.Child?.Uri?.AbsoluteUri);
        }

        /// <summary>
        /// Any URI containing "http" is opened externally, cancelled here, and the browser is sent
        /// back to its last loaded Uri. In a contents pane, docContent links load locally and
        /// re-mark the child's page. All other links are cancelled, marked, and opened in the
        /// Child.
        /// </summary>
        private void BrowserNavigating(object sender, NavigatingCancelEventArgs e)
        {
            if (e.Uri.AbsoluteUri.Contains("http"))
            {
                Process.Start(e.Uri.AbsoluteUri);
                e.Cancel = true;
                this.Browser.Navigate(this.Uri);
                return;
            }

            if (this.Child != null && e.Uri.AbsoluteUri.Contains("docContent"))
            {
                this.MarkContentElement(this.Child.Uri?.AbsoluteUri);
            }

            if (this.Child != null && !e.Uri.AbsoluteUri.Contains("docContent"))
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
                string fileName = Path.GetFileNameWithoutExtension(absoluteUri);
                IHTMLElement element = this.helpDoc.getElementById(fileName);

                if (element != null)
                {
                    if (this.lastCurrentElement != null)
                    {
                        this.lastCurrentElement.className = string.Empty;
                    }

                    element.className = "current";
                    this.lastCurrentElement = element;
                }
            }
        }

        /// <summary>
        /// Scrolls by the raw wheel delta: with the scrollbar at 300 and a delta of 120 (wheel up),
        /// the page scrolls to y = 180 and the scrollbar follows.
        /// </summary>
        private void HelpControlPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (this.helpDoc != null)
            {
                this.helpDoc.parentWindow.scroll(0, (int)this.HelpVerticalScrollbar.Value - e.Delta);
                this.HelpVerticalScrollbar.Value -= e.Delta;
            }
        }

        /// <summary>
        /// When the target differs from the loaded page only by its "#" anchor, the page is
        /// refreshed first and then navigated. For example, "ports.htm#sec2" while ".../ports.htm"
        /// is shown does this; Refresh(false) does not force a cache bypass.
        /// </summary>
        public void Navigate(string uri)
        {
            if (this.browserParent != null)
            {
                this.browserParent.IsEnabled = false;                
            }

            this.LastSetPath = uri;

            if (this.Browser.IsLoaded && this.Uri != null && !string.IsNullOrEmpty(uri))
            {
                string helpUri = uri.Split('#')[0];

                if (this.Uri.AbsoluteUri.Contains(helpUri))
                {
                    this.Browser.Refresh(false);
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

        /// <summary>
        /// Handles wheel events raised inside the document at half speed, capped at the scrollbar
        /// maximum. For example, value 300 and wheelDelta -120 give min(Maximum, 360).
        /// </summary>
        private bool EventHelperOnMouseWheel(IHTMLEventObj pEvtObj)
        {
            IHTMLEventObj4 wheelEvent = pEvtObj as IHTMLEventObj4;
            if (wheelEvent != null && this.helpDoc != null)
            {
                double value = Min(this.HelpVerticalScrollbar.Maximum,
                    (int)this.HelpVerticalScrollbar.Value - (int)(wheelEvent.wheelDelta * 0.5));
                this.helpDoc.parentWindow.scroll(0, (int)value);
                this.HelpVerticalScrollbar.Value -= (int)(wheelEvent.wheelDelta * 0.5);
            }

            return false;
        }

        private void EventHelperOnPropertyChange(IHTMLEventObj pEvtObj)
        {
            this.BrowserSizeChanged(null, null);
        }

        private void HelpVerticalScrollbarScroll(object sender, ScrollEventArgs e)
        {
            if (this.helpDoc != null)
            {
                this.helpDoc.parentWindow.scroll((int)this.HelpHorizontalScrollbar.Value, (int)e.NewValue);
                this.BrowserSizeChanged(null, null);
            }
        }

        private void HelpHorizontalScrollbarScroll(object sender, ScrollEventArgs e)
        {
            if (this.helpDoc != null)
            {
                this.helpDoc.parentWindow.scroll((int)e.NewValue, (int)this.HelpVerticalScrollbar.Value);
                this.BrowserSizeChanged(null, null);
            }
        }

        /// <summary>
        /// The scroll range is the content extent minus the visible size minus SmallChange. For
        /// example, scrollHeight 1500, ActualHeight 400 and SmallChange 1 give a Maximum of 1099.
        /// Content that fits gives a Maximum of 0 or less and collapses the bar. Nothing happens
        /// while scrollablePanel is null.
        /// </summary>
        private void BrowserSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.scrollablePanel != null)
            {
                this.HelpVerticalScrollbar.Value = this.helpDoc.parentWindow.document.body.getAttribute("scrollTop", 0);
                int y = ((IHTMLElement2)this.helpDoc.body).scrollHeight;
                int x = ((IHTMLElement2)this.helpDoc.body).scrollWidth;

                this.HelpVerticalScrollbar.ViewportSize = this.Browser.ActualHeight;
                this.HelpVerticalScrollbar.Maximum = y - this.Browser.ActualHeight - this.HelpVerticalScrollbar.SmallChange;
                this.HelpVerticalScrollbar.Visibility = this.HelpVerticalScrollbar.Maximum > 0 ? Visibility.Visible : Visibility.Collapsed;

                this.HelpHorizontalScrollbar.ViewportSize = this.Browser.ActualWidth;
                this.HelpHorizontalScrollbar.Maximum = x - this.Browser.ActualWidth - this.HelpHorizontalScrollbar.SmallChange;
                this.HelpHorizontalScrollbar.Visibility = this.HelpHorizontalScrollbar.Maximum > 0 ? Visibility.Visible : Visibility.Collapsed;

                this.HelpVerticalScrollbar.UpdateLayout();
                this.HelpHorizontalScrollbar.UpdateLayout();
            }
        }

        /// <summary>
        /// Handlers are removed before being added so that repeated Loaded events, such as
        /// reattaching the control, never register them twice.
        /// </summary>
        private void HelpControlOnLoaded(object sender, RoutedEventArgs e)
        {
            this.Browser.Navigating -= this.BrowserNavigating;
            this.Browser.Navigated -= this.BrowserNavigated;
            this.Browser.LoadCompleted -= this.BrowserLoadCompleted;
            this.Browser.SizeChanged -= this.BrowserSizeChanged;

            this.Browser.Navigating += this.BrowserNavigating;
            this.Browser.Navigated += this.BrowserNavigated;
            this.Browser.LoadCompleted += this.BrowserLoadCompleted;
            this.Browser.SizeChanged += this.BrowserSizeChanged;
        }
    }
}
