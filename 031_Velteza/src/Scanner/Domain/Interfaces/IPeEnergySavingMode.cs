namespace Velteza.Scanner.Domain.Interfaces
{
    /// <summary>
    /// A PROFIenergy energy-saving mode of a device.
    /// </summary>
    public interface IPeEnergySavingMode
    {

    }
}
