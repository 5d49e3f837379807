namespace Velteza.Scanner.Domain.Interfaces
{
    /// <summary>
    /// The PROFIenergy version of a device.
    /// </summary>
    public interface IScannerPeVersion
    {

    }
}
