namespace Velteza.Scanner.Processing.Builders
{
    using System.Text;

    using PcapDotNet.Packets.IpV4;
    using PcapDotNet.Packets.PnDcp;

    /// <summary>
    /// Builds the DCP messages of the processing requests.
    /// </summary>
    public static class DcpLayerBuilder
    {
        /// <summary>
        /// A set request of one block; the qualifier 1 keeps the value after a power cycle.
        /// </summary>
        public static PnDcpLayer BuildSetLayer(DcpOption option, byte suboption, bool isPermanent, byte[] data)
        {
            var layer = new PnDcpLayer { ServiceId = DcpServiceId.Set, ServiceType = DcpServiceType.Request };
            layer.Blocks.Add(new PnDcpLayerBlock(option, suboption, (ushort)(isPermanent ? 1 : 0), data));
            return layer;
        }

        public static PnDcpLayer BuildIdentifyAllLayer()
        {
            var layer = new PnDcpLayer { ServiceId = DcpServiceId.Identify, ServiceType = DcpServiceType.Request, ResponseDelay = 1 };
            layer.Blocks.Add(new PnDcpLayerBlock(DcpOption.All, 0xFF, null, null));
            return layer;
        }

        public static byte[] TextBytes(string text)
        {
            return Encoding.ASCII.GetBytes(text ?? string.Empty);
        }

        /// <summary>
        /// Address, mask and gateway, four bytes each; an empty one is 0.0.0.0.
        /// </summary>
        public static byte[] IpSuiteBytes(string ipAddress, string subnetMask, string gateway)
        {
            var data = new byte[12];
            var index = 0;
            foreach (var address in new[] { ipAddress, subnetMask, gateway })
            {
                var value = string.IsNullOrEmpty(address) ? 0u : new IpV4Address(address).ToValue();
                data[index++] = (byte)(value >> 24);
                data[index++] = (byte)(value >> 16);
                data[index++] = (byte)(value >> 8);
                data[index++] = (byte)value;
            }

            return data;
        }
    }
}
