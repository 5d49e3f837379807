namespace Velteza.Scanner.Domain.Interfaces
{
    /// <summary>
    /// The PROFIenergy data of a device.
    /// </summary>
    public interface IScannerProfiEnergyData
    {
        bool IsProfiEnergyChecked { get; set; }

        bool IsProfiEnergySupported { get; set; }

        uint ProfiEnergySlot { get; set; }
    }
}
