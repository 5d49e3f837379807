namespace Velteza.Scanner.Processing.Domain
{
    /// <summary>
    /// An IO-Link vendor.
    /// </summary>
    public interface IIoLinkVendorInfo
    {
        string CompanyName { get; }
    }
}
