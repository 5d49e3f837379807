namespace Velteza.Scanner.Domain.Interfaces
{
    /// <summary>
    /// The PROFIenergy sleep mode of a device.
    /// </summary>
    public interface IPeSleepMode
    {

    }
}
