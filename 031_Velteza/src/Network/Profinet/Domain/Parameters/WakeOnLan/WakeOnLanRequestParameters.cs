namespace Velteza.Network.Profinet.Domain.Parameters.WakeOnLan
{
    using Velteza.Network.Profinet.Utilities;

    /// <summary>
    /// Wakes the PC with the given MAC address by a magic packet: six 0xFF bytes, then the
    /// address sixteen times.
    /// </summary>
    public class WakeOnLanRequestParameters : IRequestParameters
    {
        public string MacAddress { get; set; }

        public PacketPriority Priority { get; set; } = PacketPriority.Medium;

        public virtual byte[] GetMagicBytes()
        {
            var mac = new PcapDotNet.Packets.Ethernet.MacAddress(this.MacAddress).ToString().Split(':');
            var bytes = new byte[6 + (16 * 6)];
            for (var i = 0; i < 6; i++)
            {
                bytes[i] = 0xFF;
            }

            for (var i = 6; i < bytes.Length; i++)
            {
                bytes[i] = System.Convert.ToByte(mac[i % 6], 16);
            }

            return bytes;
        }
    }
}
