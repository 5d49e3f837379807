/*
 * Holds help navigation arguments whose Url and Region can only be set from inside the class and
 * are never null. Null or empty inputs become String.Empty, and the one-argument constructor
 * always leaves Region empty.
 */
using System;

namespace Dorroro.Gui.Common.Events
{
    public class NavigateHelpEventArgs
    {
        public NavigateHelpEventArgs(string url)
        {
            Url = string.IsNullOrEmpty(url) ? String.Empty : url;
            Region = String.Empty;
        }

        public NavigateHelpEventArgs(string url, string helpRegion)
        {
            Url = string.IsNullOrEmpty(url) ? String.Empty : url;
            Region = string.IsNullOrEmpty(helpRegion) ? String.Empty : helpRegion;
        }

        public string Url { get; private set; }
        public string Region { get; private set; }
    }
}
