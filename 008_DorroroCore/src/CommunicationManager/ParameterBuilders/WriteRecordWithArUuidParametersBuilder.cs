/*
 * Builds write RecordParameters like the plain write builder, and adds an ArUuid, an IP address
 * and a MAC address to the result. WaitForFack starts true. A null RecordData becomes an empty
 * array, and KeepTrace always copies KeepConnection.
 */
using Dorroro.Domain;
using Velteza.Scanner.Domain;

namespace Dorroro.Core.CommunicationManager.ParameterBuilders
{
    public class WriteRecordWithArUuidParametersBuilder
    {
        public WriteRecordWithArUuidParametersBuilder()
        {
            TracePath = string.Empty;
            RecordData = new byte[0];
            WaitForFack = true;
            // The IP address, MAC address and ArUuid start as empty strings, so Build passes empty
            // strings unless the caller sets them.
            IpAddress = string.Empty;
            MacAddress = string.Empty;
            ArUuid = string.Empty;
        }

        public uint Api { get; set; }

        public ushort Slot { get; set; }

        public ushort Subslot { get; set; }

        public ushort Index { get; set; }

        public string TracePath { get; set; }

        public byte[] RecordData { get; set; }

        public bool KeepConnection { get; set; }

        public bool WaitForFack { get; set; }

        public bool UseSupervisorAr { get; set; }

        public bool UseAdvancedStartupMode { get; set; }

        public string ArUuid { get; set; }

        public string IpAddress { get; set; }

        public string MacAddress { get; set; }

        /// <summary>
        /// IsFinished is always set true. No property of this builder controls it, and no other
        /// builder shown here sets it.
        /// </summary>
        public IRecordParameters Build()
        {
            return new RecordParameters
            {
                Api = Api,
                Slot = Slot,
                Subslot = Subslot,
                Index = Index,
                TracePath = TracePath,
                RecordData = RecordData ?? new byte[0],
                KeepConnection = KeepConnection,
                KeepTrace = KeepConnection,
                WaitForFack = WaitForFack,
                UseSupervisorAr = UseSupervisorAr,
                UseAdvancedStartupMode = UseAdvancedStartupMode,
                Operation = RecordOperation.Write,
                ArUuid = ArUuid,
                IpAddress = IpAddress,
                MacAddress = MacAddress,
                IsFinished = true
            };
        }
    }
}
