/*
 * Base class for one link in a chain of record processors: each link checks a packet with IsValid
 * and either handles it itself or hands it to the next link, so a packet is handled by the first
 * link that accepts it.
 */
using PcapDotNet.Packets;
using Dorroro.Scanner.DataStructures;

namespace Dorroro.Scanner.Pnio.ReadImplicit.Domain
{
    public abstract class CyclicRecordProcessor : ICyclicRecordProcessor
    {
        public CyclicRecordProcessor(IReadImplicitActions actions)
        {
            this.Actions = actions;
        }

        public IReadImplicitActions Actions { get; private set; }

        public ICyclicRecordProcessor NextProcessor { get; private set; }

        public ICyclicRecordProcessor RegisterNextProcessor(ICyclicRecordProcessor nextProcessor)
        {
            // Returns the argument, not this, so chained calls append links one after another.
            NextProcessor = nextProcessor;
            return nextProcessor;
        }

        public void Process(Packet packet, RequestTableEntry cyclicRequest, bool isOnDemand)
        {
            if (!IsValid(packet))
            {
                // NextProcessor is null unless a successor was registered, so only a last link
                // whose IsValid accepts every packet can safely end a chain.
                NextProcessor.Process(packet, cyclicRequest, isOnDemand);
                return;
            }

            ProcessCyclicRecord(packet, cyclicRequest, isOnDemand);
        }

        public abstract bool IsValid(Packet packet);

        public abstract void ProcessCyclicRecord(Packet packet, RequestTableEntry cyclicRequest, bool isOnDemand);
    }
}
