namespace Velteza.Scanner.Domain.Interfaces
{
    /// <summary>
    /// A PROFIenergy measurement a device offers.
    /// </summary>
    public interface IPeMeasurement
    {

    }
}
