namespace Velteza.Scanner.Domain.Interfaces
{
    /// <summary>
    /// An application relation held by a device.
    /// </summary>
    public interface IScannerArConnection
    {
        string Uuid { get; set; }

        string InitiatorStationName { get; set; }

        bool IsValid { get; set; }

        ushort Type { get; set; }

        bool IsCpuInRunState { get; set; }
    }
}
