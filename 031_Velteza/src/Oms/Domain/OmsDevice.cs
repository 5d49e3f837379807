namespace Velteza.Oms.Domain
{
    using System.Collections.Generic;

    /// <summary>
    /// A device of an OMS session (the CPU) with its rack.
    /// </summary>
    public class OmsDevice
    {
        public List<OmsNetworkParameters> NetworkParameters { get; } = new List<OmsNetworkParameters>();

        public List<OmsModule> Modules { get; } = new List<OmsModule>();
    }

    public class OmsNetworkParameters
    {
        public string NameOfStation { get; set; }

        public string IpAddress { get; set; }
    }

    public class OmsModule
    {
        public string Name { get; set; }

        public uint SlotNumber { get; set; }

        public bool HasWhiteBaseUnit { get; set; }

        public List<OmsSubmodule> Submodules { get; } = new List<OmsSubmodule>();
    }

    public class OmsSubmodule
    {
        public string Name { get; set; }

        public uint SubslotNumber { get; set; }

        public OmsImData ImData { get; set; }

        /// <summary>
        /// The channels of the configuration downloaded to the CPU; empty before.
        /// </summary>
        public List<OmsChannel> Channels { get; } = new List<OmsChannel>();
    }

    /// <summary>
    /// The I&amp;M0 data of a submodule.
    /// </summary>
    public class OmsImData
    {
        public ushort VendorId { get; set; }

        public string OrderNumber { get; set; }

        public string SerialNumber { get; set; }

        public string HardwareRevision { get; set; }

        public string SoftwareRevision { get; set; }

        public ushort RevisionCounter { get; set; }

        public ushort ProfileId { get; set; }

        public ushort ProfileSpecificType { get; set; }

        public string ImVersion { get; set; }

        public ushort ImSupported { get; set; }
    }
}
