/*
 * Describes a port type with name, object type and wiring reference, all four strings starting
 * empty instead of null.
 */
namespace Dorroro.Common.Step7Import
{
    public class Step7PortType
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string ObjType { get; set; }

        public string WiringTypeRefId { get; set; }

        public Step7PortType()
        {
            Id = string.Empty;
            ObjType = string.Empty;
            Name = string.Empty;
            WiringTypeRefId = string.Empty;
        }
    }
}
