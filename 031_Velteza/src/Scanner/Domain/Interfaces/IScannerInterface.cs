namespace Velteza.Scanner.Domain.Interfaces
{
    /// <summary>
    /// A PROFINET interface of a scanned device.
    /// </summary>
    public interface IScannerInterface : IScannerPnInterfaceBase
    {

    }
}
