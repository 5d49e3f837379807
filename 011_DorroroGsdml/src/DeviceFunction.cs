/*
 * Holds the main family and product family names of a device.
 */
namespace Dorroro.Gsdml {
    public class DeviceFunction {
        public string MainFamily { get; set; }
        public string ProductFamily { get; set; }
    }
}
