namespace Velteza.Scanner.Processing.Parameters.Pnio
{
    using Velteza.Network.Communication.PacketCommunication.Domain;
    using Velteza.Scanner.Processing.Domain;

    /// <summary>
    /// Connects an AR to the device; it stays until a release with the same AR UUID.
    /// </summary>
    public class ConnectGenericRequestParameters : CommunicationRequestParameters, IArRequestParameters
    {
        public string CapturePath { get; set; }

        public bool IsLimitedCapture { get; set; }

        public Uuid ArUuid { get; set; }
    }
}
