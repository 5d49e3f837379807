namespace Velteza.Scanner.Processing.Parameters.Dcp
{
    using PcapDotNet.Packets.PnDcp;

    using Velteza.Network.Communication.PacketCommunication.Builders;
    using Velteza.Scanner.Processing.Builders;

    /// <summary>
    /// Resets the data that the reset type names; the type goes as the block qualifier.
    /// </summary>
    public class ResetToFactoryRequestParameters : DcpRequestParameters
    {
        public BuilderResetType ResetType { get; set; }

        public override PnDcpLayer BuildDcpLayer()
        {
            var layer = new PnDcpLayer { ServiceId = DcpServiceId.Set, ServiceType = DcpServiceType.Request };
            layer.Blocks.Add(new PnDcpLayerBlock(DcpOption.Control, (byte)DcpControlSuboption.ResetToFactory, (ushort)this.ResetType, new byte[0]));
            return layer;
        }
    }
}
