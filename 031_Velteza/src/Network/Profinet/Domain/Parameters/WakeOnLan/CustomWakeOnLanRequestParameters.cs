namespace Velteza.Network.Profinet.Domain.Parameters.WakeOnLan
{
    /// <summary>
    /// A wake-on-LAN frame whose magic bytes the caller gives.
    /// </summary>
    public class CustomWakeOnLanRequestParameters : WakeOnLanRequestParameters
    {
        public byte[] CustomMagicBytes { get; set; }

        public override byte[] GetMagicBytes()
        {
            return this.CustomMagicBytes;
        }
    }
}
