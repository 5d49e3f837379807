/*
 * Holds the vendor and device identifiers, info text and vendor name of a device.
 */
namespace Dorroro.Gsdml
{
    public class GsdmlDeviceIdentity
    {

        public string VendorId { get; set; }
        public string DeviceId { get; set; }
        public string InfoText { get; set; }
        public string VendorName { get; set; }

    }
}
