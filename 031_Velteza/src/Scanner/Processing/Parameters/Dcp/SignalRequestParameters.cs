namespace Velteza.Scanner.Processing.Parameters.Dcp
{
    using PcapDotNet.Packets.PnDcp;

    using Velteza.Scanner.Processing.Builders;

    /// <summary>
    /// Makes the device flash (signal value 0x0100). The flashing ends by itself, so switching
    /// it off sends nothing.
    /// </summary>
    public class SignalRequestParameters : DcpRequestParameters
    {
        public bool IsActive { get; set; }

        public override PnDcpLayer BuildDcpLayer()
        {
            return this.IsActive ? DcpLayerBuilder.BuildSetLayer(DcpOption.Control, (byte)DcpControlSuboption.Signal, false, new byte[] { 0x01, 0x00 }) : null;
        }
    }
}
