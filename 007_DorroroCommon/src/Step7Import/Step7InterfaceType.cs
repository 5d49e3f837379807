/*
 * Groups port types under an interface type; Id starts empty and the list empty, but
 * InterfaceTypeRefId starts null.
 */
using System.Collections.Generic;

namespace Dorroro.Common.Step7Import
{
    public class Step7InterfaceType
    {
        public string Id { get; set; }

        public string InterfaceTypeRefId { get; set; }

        public IList<Step7PortType> PortTypes { get; set; }

        public Step7InterfaceType()
        {
            Id = string.Empty;
            PortTypes = new List<Step7PortType>();
        }
    }
}
