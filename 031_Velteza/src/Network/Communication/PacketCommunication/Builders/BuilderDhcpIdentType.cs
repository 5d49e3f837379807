namespace Velteza.Network.Communication.PacketCommunication.Builders
{
    /// <summary>
    /// What a device puts in DHCP option 61 when it asks for its address (the first byte of the
    /// DCP DHCP block).
    /// </summary>
    public enum BuilderDhcpIdentType : byte
    {
        /// <summary>
        /// The client identifier that follows is sent as it is.
        /// </summary>
        ClientIdentifier = 0,
        MacAddress = 1,
        NameOfStation = 2,
        /// <summary>
        /// Name of station when the device has one, else its MAC address.
        /// </summary>
        NameOfStationByMacUid = 3,
        /// <summary>
        /// The device has no name of station to identify by.
        /// </summary>
        DHCP_IDENT_TYPE_DEVICE_NAME_EMPTY = 4
    }
}
