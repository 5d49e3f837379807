using Velteza.Scanner.Processing.Domain;

namespace Dorroro.Core.VendorManager
{
    /// <summary>
    /// An IO-Link vendor of the vendor table.
    /// </summary>
    public class IoLinkVendorInfo : IIoLinkVendorInfo
    {
        public IoLinkVendorInfo(int vendorId, string companyName)
        {
            VendorId = vendorId;
            CompanyName = companyName;
        }

        public int VendorId { get; }

        public string CompanyName { get; }
    }
}
