namespace Velteza.Scanner.Processing.Parameters.Pnio
{
    using Velteza.Network.Communication.PacketCommunication.Domain;

    /// <summary>
    /// Reads any record: implicitly, or through an AR (UseSupervisorAr) that is connected first
    /// and released afterwards unless KeepConnection is set.
    /// </summary>
    public class ReadGenericRecordRequestParameters : PnioRecordRequestParameters, IArRequestParameters
    {
        public string CapturePath { get; set; }

        public bool IsLimitedCapture { get; set; }

        public bool KeepConnection { get; set; }

        public bool UseSupervisorAr { get; set; }

        public Uuid ArUuid { get; set; }
    }
}
