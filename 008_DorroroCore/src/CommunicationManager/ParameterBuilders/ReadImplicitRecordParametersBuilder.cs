/*
 * Collects the address of an implicit record read (API, slot, subslot, index) plus a trace path
 * and a data length, and Build turns them into RecordParameters marked as a read. A DataLength of
 * 0, the default, becomes DefaultRecordLength 0x8000, that is 32768. Any other value, negative
 * included, is passed through unchanged.
 */
using Dorroro.Domain;
using Velteza.Scanner.Domain;

namespace Dorroro.Core.CommunicationManager.ParameterBuilders
{
    public class ReadImplicitRecordParametersBuilder
    {
        public const int DefaultRecordLength = 0x8000;

        public ReadImplicitRecordParametersBuilder()
        {
            // The trace path defaults to empty rather than null, though a caller may still assign
            // null.
            TracePath = string.Empty;
        }

        public uint Api { get; set; }

        public ushort Slot { get; set; }

        public ushort Subslot { get; set; }

        public ushort Index { get; set; }

        public string TracePath { get; set; }

        public int DataLength { get; set; }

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
                Operation = RecordOperation.Read
            };
        }
    }
}
