namespace Velteza.Scanner.Processing.Parameters.Dcp
{
    using PcapDotNet.Packets.PnDcp;

    using Velteza.Scanner.Processing.Builders;

    public class SetIpSuiteRequestParameters : DcpRequestParameters
    {
        public string IpAddress { get; set; }

        public string SubnetMask { get; set; }

        public string Gateway { get; set; }

        public bool IsPermanent { get; set; }

        public override PnDcpLayer BuildDcpLayer()
        {
            return DcpLayerBuilder.BuildSetLayer(DcpOption.Ip, (byte)DcpIpSuboption.IP_PARAMETER, this.IsPermanent, DcpLayerBuilder.IpSuiteBytes(this.IpAddress, this.SubnetMask, this.Gateway));
        }
    }
}
