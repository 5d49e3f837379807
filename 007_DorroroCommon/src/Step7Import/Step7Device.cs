/*
 * Mutable data holder for one imported device, nesting its interfaces and modules in lists and
 * carrying reference identifiers, canvas-style position, flags and numeric IDs.
 */
using System.Collections.Generic;

namespace Dorroro.Common.Step7Import
{
    public class Step7Device
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public string IP { get; set; }

        public string DeviceTypeRefId { get; set; }

        public string MLFB { get; set; }

        public string Station { get; set; }
        public string Type { get; set; }

        public int DeviceID { get; set; }

        public int SubsystemID { get; set; }

        public int DeviceNo { get; set; }

        public IList<int> PNControllerRefIds { get; set; }

        public string StationRefId { get; set; }

        public int SubnetRefId { get; set; }

        public string FWVersion { get; set; }

        public double XPos { get; set; }

        public double YPos { get; set; }

        public IList<Step7Interface> Interfaces { get; set; }

        public IList<Step7Module> Modules { get; set; }

        public string IrtDomain { get; set; }

        public bool IsInterface { get; set; }

        public bool IsSharedDevice { get; set; }

        public bool IsIDevice { get; set; }

        public string StationPos { get; set; }

        public bool Unmanaged { get; set; }

        /// <summary>
        /// Sets most strings to empty and all three lists to new empty lists, so callers can add
        /// items without null checks; Type, StationRefId, IrtDomain and StationPos are not set and
        /// stay null, while numbers, coordinates and flags keep their defaults of 0 and false.
        /// </summary>
        public Step7Device()
        {
            Name = string.Empty;
            IP = string.Empty;
            DeviceTypeRefId = string.Empty;
            MLFB = string.Empty;
            Station = string.Empty;
            DeviceID = 0;
            ID = string.Empty;
            FWVersion = string.Empty;
            PNControllerRefIds = new List<int>();
            Interfaces = new List<Step7Interface>();
            Modules = new List<Step7Module>();
        }
    }
}
