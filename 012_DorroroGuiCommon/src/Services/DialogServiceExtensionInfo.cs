/*
 * Holds one registered dialog filter entry: its lookup key, its '|'-separated filter string and
 * its default extension, all settable after construction.
 */
using Dorroro.Common;

namespace Dorroro.Gui.Common.Services
{
    public class DialogServiceExtensionInfo
    {
        public DialogServiceExtensionInfo(string key, string filter, string extension)
        {
            this.Key = key;
            this.Extension = extension;
            this.Filter = filter;
        }
        public string Key { get; set; }
        public string Filter { get; set; }
        public string Extension  { get; set; }
    }
}
