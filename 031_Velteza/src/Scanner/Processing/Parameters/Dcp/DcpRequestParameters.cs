namespace Velteza.Scanner.Processing.Parameters.Dcp
{
    using PcapDotNet.Packets.PnDcp;

    using Velteza.Scanner.Processing.Domain;

    /// <summary>
    /// A DCP request to the interface's MAC address (its ChassisId).
    /// </summary>
    public abstract class DcpRequestParameters : CommunicationRequestParameters
    {
        /// <summary>
        /// The message to send; null sends nothing.
        /// </summary>
        public abstract PnDcpLayer BuildDcpLayer();
    }
}
