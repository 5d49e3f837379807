/*
 * Describes one port by name, type reference and slot, plus a list of connection reference
 * strings; the constructor gives every string an empty value and the list a new instance.
 */
using System.Collections.Generic;

namespace Dorroro.Common.Step7Import
{
    /// <summary>
    /// Step7 Port
    /// </summary>
    public class Step7Port
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public string PortTypeRefId { get; set; }

        public IList<string> ConnectionRefIds { get; set; }

        public string SlotNr { get; set; }

        public Step7Port()
        {
            ID = string.Empty;
            Name = string.Empty;
            PortTypeRefId = string.Empty;
            ConnectionRefIds = new List<string>();
            SlotNr = string.Empty;
        }
    }
}
