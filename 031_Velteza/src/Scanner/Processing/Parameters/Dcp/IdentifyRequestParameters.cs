namespace Velteza.Scanner.Processing.Parameters.Dcp
{
    using PcapDotNet.Packets.PnDcp;

    using Velteza.Scanner.Processing.Builders;

    /// <summary>
    /// Asks the one device at the interface's MAC address to identify itself.
    /// </summary>
    public class IdentifyRequestParameters : DcpRequestParameters
    {
        public override PnDcpLayer BuildDcpLayer()
        {
            return DcpLayerBuilder.BuildIdentifyAllLayer();
        }
    }
}
