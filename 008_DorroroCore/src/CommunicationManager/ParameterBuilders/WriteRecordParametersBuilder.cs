/*
 * Builds write RecordParameters that carry the record bytes to write, along with the record
 * address, trace path, connection, supervisor AR and advanced startup flags. Unlike the read
 * builders, it sets no data length.
 */
using Dorroro.Domain;
using Velteza.Scanner.Domain;

namespace Dorroro.Core.CommunicationManager.ParameterBuilders
{
    public class WriteRecordParametersBuilder
    {
        public WriteRecordParametersBuilder()
        {
            TracePath = string.Empty;
            RecordData = new byte[0];
            // WaitForFack is the only flag that starts true, so it stays on unless the caller
            // clears it.
            WaitForFack = true;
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

        /// <summary>
        /// A null RecordData is replaced with an empty array, so the result never holds null data.
        /// KeepTrace always copies KeepConnection.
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
                Operation = RecordOperation.Write
            };
        }
    }
}
