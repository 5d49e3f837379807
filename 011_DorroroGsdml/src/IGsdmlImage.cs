/*
 * Identifies a product image by vendor, device, order number and file.
 */
namespace Dorroro.Gsdml
{
    public interface IGsdmlImage
    {
        string VendorId { get; set; }

        string DeviceId { get; set; }

        string OrderNumber { get; set; }

        string FileName { get; set; }
    }
}
