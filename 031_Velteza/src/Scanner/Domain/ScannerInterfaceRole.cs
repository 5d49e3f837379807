namespace Velteza.Scanner.Domain
{
    /// <summary>
    /// The role of a scanned interface in its IO system.
    /// </summary>
    public enum ScannerInterfaceRole
    {
        Device,
        Controller,
        Centralunit,
        LocalController
    }
}
