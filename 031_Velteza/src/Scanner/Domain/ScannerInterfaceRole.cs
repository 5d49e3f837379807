namespace Velteza.Scanner.Domain
{
    /// <summary>
    /// The role of a scanned interface in its IO system.
    /// </summary>
    public enum ScannerInterfaceRole
    {
        Device = 0x01,
        Controller = 0x02,
        Centralunit = 0x03,
        LocalController = 0x08
    }
}
