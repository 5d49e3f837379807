using Dorroro.Domain;

namespace Dorroro.TopologyControl.CustomGraph
{
    /// <summary>
    /// The kind of a device, made of its device id and manufacturer id. Devices with equal labels are
    /// of one type, so one can stand for the other (possible matches).
    /// </summary>
    public class DeviceLabel
    {
        public DeviceLabel(IDevice device)
        {
            DeviceId = device.DeviceID;
            ManufacturerId = device.ManufacturerID;
        }

        public int DeviceId { get; }

        public int ManufacturerId { get; }

        public static bool operator ==(DeviceLabel left, DeviceLabel right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(DeviceLabel left, DeviceLabel right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return obj is DeviceLabel other && other.DeviceId == DeviceId && other.ManufacturerId == ManufacturerId;
        }

        public override int GetHashCode()
        {
            return (DeviceId * 397) ^ ManufacturerId;
        }

        /// <summary>
        /// Both ids as at least four upper-case hex digits each, device id first: "000A002A".
        /// </summary>
        public override string ToString()
        {
            return DeviceId.ToString("X4") + ManufacturerId.ToString("X4");
        }
    }
}
