/*
 * Describes one interface of a device, owning its ports and integer controller references; the
 * constructor sets every string to empty and both lists to new empty lists, while SubnetRefId
 * stays 0.
 */
using System.Collections.Generic;

namespace Dorroro.Common.Step7Import
{
    public class Step7Interface
    {
        public string ID { get; set; }

        public IList<Step7Port> Ports { get; set; }

        public string Name { get; set; }

        public string IP { get; set; }

        public IList<int> PNControllerRefIds { get; set; }

        public int SubnetRefId { get; set; }

        public string InterfaceTypeRefId { get; set; }

        public Step7Interface()
        {
            ID = string.Empty;
            Name = string.Empty;
            IP = string.Empty;
            InterfaceTypeRefId = string.Empty;
            PNControllerRefIds = new List<int>();
            Ports = new List<Step7Port>();
        }
    }
}
