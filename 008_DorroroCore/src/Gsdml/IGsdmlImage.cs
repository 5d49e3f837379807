/*
 * Describes one GSDML image entry by vendor id, device id, order number and file name.
 */
namespace Dorroro.Core.Gsdml
{
    public interface IGsdmlImage
    {
        string VendorId { get; set; }
        string DeviceId { get; set; }
        string OrderNumber { get; set; }
        string FileName { get; set; }
    }
}
