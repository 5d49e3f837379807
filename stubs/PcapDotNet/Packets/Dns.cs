// Stand-in replacement of the PcapDotNet packet library, written for this project from its callers.
namespace PcapDotNet.Packets.Dns
{
    /// <summary>
    /// The program imports this namespace but uses none of its types; DNS is not decoded here.
    /// </summary>
    internal static class DnsPort
    {
        internal const ushort Value = 53;
    }
}
