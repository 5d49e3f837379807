namespace Velteza.Scanner.Domain.Interfaces
{
    /// <summary>
    /// A PROFIenergy service a device supports.
    /// </summary>
    public interface IScannerPeServiceRequestId
    {

    }
}
