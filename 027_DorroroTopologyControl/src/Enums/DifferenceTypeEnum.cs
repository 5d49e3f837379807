using System;

namespace Dorroro.TopologyControl.Enums
{
    /// <summary>
    /// Each difference is its own bit, so one device can carry several at once, for example
    /// DifferentName | DifferentIpAddress = 0x0005.
    /// </summary>
    [Serializable]
    [Flags]
    public enum DifferenceTypeEnum
    {
        /// <summary>
        /// No differences to snapshot
        /// </summary>
        None = 0,
        /// <summary>
        /// Different device name
        /// </summary>
        DifferentName = 0x0001,
        /// <summary>
        /// Different device fw version
        /// </summary>
        DifferentFwVersion = 0x0002,
        /// <summary>
        /// Different ip or mac address
        /// </summary>
        DifferentIpAddress = 0x0004,
        /// <summary>
        /// Different device type
        /// </summary>
        DifferentDeviceType = 0x0008,
        /// <summary>
        /// Different pn modules
        /// </summary>
        DifferentModules = 0x0010,
        /// <summary>
        /// Different order number
        /// </summary>
        DifferentOrderNumber = 0x0020,
        /// <summary>
        /// Different connection to ports or partners
        /// </summary>
        DifferentConnection = 0x0040,
        /// <summary>
        /// Different partners on port A/B
        /// </summary>
        DifferentPartner = 0x0080,
        /// <summary>
        /// Device is missing
        /// </summary>
        MissingDevice = 0x0100,
        /// <summary>
        /// Different partners on port A
        /// </summary>
        DifferentPartner1 = 0x0200,
        /// <summary>
        /// Different partners on port B
        /// </summary>
        DifferentPartner2 = 0x0400,

        /// <summary>
        /// Device is missing but has been disconnected
        /// </summary>
        MissingDisconnectedDevice= 0x0800,
    }
}
