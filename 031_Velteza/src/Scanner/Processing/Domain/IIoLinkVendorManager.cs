namespace Velteza.Scanner.Processing.Domain
{
    /// <summary>
    /// Names the vendors of IO-Link devices by their vendor id.
    /// </summary>
    public interface IIoLinkVendorManager
    {
        IIoLinkVendorInfo GetIoLinkVendorInfo(int vendorId);
    }
}
