using System.Windows.Navigation;
using mshtml;

namespace Dorroro.Gui.Common.WpfControls.Views
{
    public partial class HelpWebBrowser
    {
        /// <summary>
        /// Takes hold of each loaded page: its own scrollbars are hidden and the control's bars
        /// scroll it, wheel and size changes in the page reach the bars, and the browser, disabled
        /// by Navigate, is enabled again.
        /// </summary>
        private void BrowserLoadCompleted(object sender, NavigationEventArgs e)
        {
            if (this.eventHelper != null)
            {
                this.eventHelper.onmousewheel -= this.EventHelperOnMouseWheel;
                this.eventHelper.onpropertychange -= this.EventHelperOnPropertyChange;
                this.eventHelper = null;
            }

            this.helpDoc = this.Browser.Document as HTMLDocument;
            this.lastCurrentElement = null;
            this.scrollablePanel = null;
            if (this.helpDoc?.body != null)
            {
                this.helpDoc.body.style.overflow = "hidden";
                this.scrollablePanel = (IHTMLElement2)this.helpDoc.body;
                this.eventHelper = (HTMLDocumentEvents2_Event)this.helpDoc;
                this.eventHelper.onmousewheel += this.EventHelperOnMouseWheel;
                this.eventHelper.onpropertychange += this.EventHelperOnPropertyChange;
                this.MarkContentElement(this.Child?.Uri?.AbsoluteUri);
            }

            if (this.browserParent != null)
            {
                this.browserParent.IsEnabled = true;
            }

            this.BrowserSizeChanged(sender, null);
        }
    }
}
