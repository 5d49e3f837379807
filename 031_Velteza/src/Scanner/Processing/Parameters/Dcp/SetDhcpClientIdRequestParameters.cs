namespace Velteza.Scanner.Processing.Parameters.Dcp
{
    using System.Linq;

    using PcapDotNet.Packets.PnDcp;

    using Velteza.Scanner.Domain;
    using Velteza.Scanner.Processing.Builders;

    /// <summary>
    /// DHCP option 61: the identification type, then the client id.
    /// </summary>
    public class SetDhcpClientIdRequestParameters : DcpRequestParameters
    {
        public DhcpIdentificationType DhcpIdentificationOption { get; set; }

        public string ClientId { get; set; }

        public bool IsPermanent { get; set; }

        public override PnDcpLayer BuildDcpLayer()
        {
            var data = new[] { (byte)this.DhcpIdentificationOption }.Concat(DcpLayerBuilder.TextBytes(this.ClientId)).ToArray();
            return DcpLayerBuilder.BuildSetLayer(DcpOption.Dhcp, (byte)DcpDhcpSuboption.CLIENT_ID, this.IsPermanent, data);
        }
    }
}
