namespace Velteza.Scanner.Domain
{
    /// <summary>
    /// How a device identifies itself to a DHCP server.
    /// </summary>
    public enum DhcpIdentificationType
    {
        NonOccupied,
        MacAddress,
        DeviceName,
        ClientId
    }
}
