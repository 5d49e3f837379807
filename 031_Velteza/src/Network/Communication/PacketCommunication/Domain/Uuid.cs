using PcapDotNet.Packets;
using PcapDotNet.Packets.Rpc;

namespace Velteza.Network.Communication.PacketCommunication.Domain
{
    /// <summary>
    /// A UUID as PROFINET blocks and DCE-RPC headers carry it.
    /// </summary>
    public class Uuid
    {
        public Uuid(string uuid)
        {
            RpcUuid = new RpcObjectUuid(uuid, Endianity.Big);
        }

        public RpcObjectUuid RpcUuid { get; private set; }

        public override string ToString() => RpcUuid.Uuid;
    }
}
