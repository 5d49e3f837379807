/*
 * Holds a device's ids, info text and vendor name; only this assembly can set them.
 */
namespace Dorroro.Gsdml {
	public class DeviceIdentity {
		public string DeviceId { get; internal set; }
		public ExternalTextRefT InfoText { get; internal set; }
		public string VendorId { get; internal set; }
		public TokenParameterT VendorName { get; internal set; }
	}
}
