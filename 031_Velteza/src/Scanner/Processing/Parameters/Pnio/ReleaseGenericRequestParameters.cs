namespace Velteza.Scanner.Processing.Parameters.Pnio
{
    using Velteza.Network.Communication.PacketCommunication.Domain;
    using Velteza.Scanner.Processing.Domain;

    /// <summary>
    /// Releases the AR with the given UUID.
    /// </summary>
    public class ReleaseGenericRequestParameters : CommunicationRequestParameters, IArRequestParameters
    {
        public string CapturePath { get; set; }

        public bool IsLimitedCapture { get; set; }

        public Uuid ArUuid { get; set; }
    }
}
