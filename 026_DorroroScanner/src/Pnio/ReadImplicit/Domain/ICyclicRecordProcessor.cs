/*
 * Defines a chain of cyclic record processors: each registers a next processor and processes a
 * packet against its cyclic request entry, flagged as on-demand or not.
 */
namespace Dorroro.Scanner.Pnio.ReadImplicit.Domain {
    using PcapDotNet.Packets;
    using Dorroro.Scanner.DataStructures;

    public interface ICyclicRecordProcessor {
        ICyclicRecordProcessor NextProcessor { get; }
        ICyclicRecordProcessor RegisterNextProcessor(ICyclicRecordProcessor processor);
        void Process(Packet packet, RequestTableEntry cyclicRequest, bool isOnDemand);
        void ProcessCyclicRecord(Packet packet, RequestTableEntry cyclicRequest, bool isOnDemand);
    }
}
