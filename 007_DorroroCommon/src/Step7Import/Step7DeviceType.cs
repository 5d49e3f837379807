/*
 * Describes a device type with its interface types; the constructor empties Id, Name and
 * DeviceImage and creates an empty list, leaving MLFB null and Unmanaged false.
 */
using System.Collections.Generic;

namespace Dorroro.Common.Step7Import
{
    public class Step7DeviceType
    {
        public string Name { get; set; }

        public string DeviceImage { get; set; }

        public string Id { get; set; }

        public string MLFB { get; set; }

        public IList<Step7InterfaceType> InterfaceTypes { get; set; }

        public bool Unmanaged { get; set; }

        public Step7DeviceType()
        {
            Id = string.Empty;
            Name = string.Empty;
            DeviceImage = string.Empty;
            InterfaceTypes = new List<Step7InterfaceType>();
        }
    }
}
