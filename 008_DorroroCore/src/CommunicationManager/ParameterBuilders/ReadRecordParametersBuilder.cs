/*
 * Builds read RecordParameters from settable properties: record address, trace path, data length,
 * and flags for keeping the connection, using a supervisor AR and advanced startup mode. Build
 * substitutes DefaultRecordLength 0x8000 when DataLength is left at 0, and passes other values,
 * negative included, unchanged.
 */
using Dorroro.Domain;
using Velteza.Scanner.Domain;

namespace Dorroro.Core.CommunicationManager.ParameterBuilders
{
    public class ReadRecordParametersBuilder
    {
        public const int DefaultRecordLength = 0x8000;

        public ReadRecordParametersBuilder()
        {
            TracePath = string.Empty;
        }

        public uint Api { get; set; }

        public ushort Slot { get; set; }

        public ushort Subslot { get; set; }

        public ushort Index { get; set; }

        public string TracePath { get; set; }

        public int DataLength { get; set; }

        public bool KeepConnection { get; set; }

        public bool UseSupervisorAr { get; set; }

        public bool UseAdvancedStartupMode { get; set; }

        /// <summary>
        /// KeepTrace has no property of its own here; Build always sets it to the KeepConnection
        /// value, so keeping the connection also keeps the trace.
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
                DataLength = DataLength != 0 ? DataLength : DefaultRecordLength,
                KeepConnection = KeepConnection,
                KeepTrace = KeepConnection,
                UseSupervisorAr = UseSupervisorAr,
                UseAdvancedStartupMode = UseAdvancedStartupMode,
                Operation = RecordOperation.Read
            };
        }
    }
}
