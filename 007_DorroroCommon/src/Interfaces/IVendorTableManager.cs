using Velteza.Scanner.Processing.Domain;

namespace Dorroro.Common.Interfaces
{
    /// <summary>
    /// The vendor table of the program; it names IO-Link vendors for the processing as well.
    /// </summary>
    public interface IVendorTableManager : IIoLinkVendorManager
    {
    }
}
