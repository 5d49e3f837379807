namespace Velteza.Scanner.Domain
{
    /// <summary>
    /// The role of a scanned interface in its IO system.
    /// </summary>
    public enum ScannerInterfaceRole
    {
        None = 0x00,
        Device = 0x01,
        Controller = 0x02,
        Centralunit = 0x03,
        LocalController = 0x08
    }
}
