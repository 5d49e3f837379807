namespace Velteza.Scanner.Processing.Parameters.Pnio
{
    using Velteza.Network.Communication.PacketCommunication.Domain;

    /// <summary>
    /// Writes Data to any record through an AR that is connected first and released afterwards
    /// unless KeepConnection is set.
    /// </summary>
    public class WriteGenericRecordRequestParameters : PnioRecordRequestParameters, IArRequestParameters
    {
        public byte[] Data { get; set; }

        public string CapturePath { get; set; }

        public bool IsLimitedCapture { get; set; }

        public bool KeepConnection { get; set; }

        /// <summary>
        /// Whether the device's acknowledgement of the write is awaited.
        /// </summary>
        public bool WaitForFack { get; set; }

        public Uuid ArUuid { get; set; }
    }
}
