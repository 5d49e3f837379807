/*
 * Builds read RecordParameters like the plain read builder, but also carries an ArUuid string into
 * the result. DataLength 0 falls back to DefaultRecordLength 0x8000, and KeepTrace always copies
 * KeepConnection.
 */
using Dorroro.Domain;
using Velteza.Scanner.Domain;

namespace Dorroro.Core.CommunicationManager.ParameterBuilders
{
    public class ReadRecordWithArUuidParametersBuilder
    {
        public const int DefaultRecordLength = 0x8000;

        public ReadRecordWithArUuidParametersBuilder()
        {
            TracePath = string.Empty;
            // ArUuid starts empty, and Build passes an empty value on unchanged unless the caller
            // sets one.
            ArUuid = string.Empty;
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

        public string ArUuid { get; set; }

        /// <summary>
        /// Every property is copied across as it stands, except DataLength, which is defaulted, and
        /// KeepTrace, which is derived from KeepConnection.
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
                Operation = RecordOperation.Read,
                ArUuid = ArUuid
            };
        }
    }
}
