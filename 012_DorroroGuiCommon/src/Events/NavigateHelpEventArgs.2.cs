/*
 * Holds a help URL and a region for navigation; both constructors replace null or empty input with
 * string.Empty, so neither property is ever null.
 */
namespace Dorroro.Gui.Common.Events
{
    public class NavigateHelpEventArgs
    {
        /// <summary>
        /// With only a URL given, Region is set to an empty string.
        /// </summary>
        public NavigateHelpEventArgs(string url)
        {
            this.Url = string.IsNullOrEmpty(url) ? string.Empty : url;
            this.Region = string.Empty;
        }

        public NavigateHelpEventArgs(string url, string helpRegion)
        {
            this.Url = string.IsNullOrEmpty(url) ? string.Empty : url;
            this.Region = string.IsNullOrEmpty(helpRegion) ? string.Empty : helpRegion;
        }

        public string Url { get; private set; }

        public string Region { get; private set; }
    }
}
