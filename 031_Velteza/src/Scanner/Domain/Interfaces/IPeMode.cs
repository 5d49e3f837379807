namespace Velteza.Scanner.Domain.Interfaces
{
    /// <summary>
    /// A PROFIenergy mode of a device.
    /// </summary>
    public interface IPeMode
    {

    }
}
