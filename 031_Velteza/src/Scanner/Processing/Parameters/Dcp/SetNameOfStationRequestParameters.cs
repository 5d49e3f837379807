namespace Velteza.Scanner.Processing.Parameters.Dcp
{
    using PcapDotNet.Packets.PnDcp;

    using Velteza.Scanner.Processing.Builders;

    public class SetNameOfStationRequestParameters : DcpRequestParameters
    {
        public string NameOfStation { get; set; }

        public bool IsPermanent { get; set; }

        public override PnDcpLayer BuildDcpLayer()
        {
            return DcpLayerBuilder.BuildSetLayer(DcpOption.DeviceProperties, (byte)DcpDevicePropsSuboption.STATION_NAME, this.IsPermanent, DcpLayerBuilder.TextBytes(this.NameOfStation));
        }
    }
}
