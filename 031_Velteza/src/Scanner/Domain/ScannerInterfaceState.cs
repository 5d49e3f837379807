namespace Velteza.Scanner.Domain
{
    using System;

    /// <summary>
    /// What the scanner knows about an interface; several flags can hold at once.
    /// </summary>
    [Flags]
    public enum ScannerInterfaceState
    {
        None = 0,
        HasIdentResponse = 1,
        IsProfinetDevice = 2,
        HasIpConflict = 4,
        HasNameConflict = 8,
        NoPortsConnected = 16,
        Detained = 32,
        IsTerminated = 64
    }
}
