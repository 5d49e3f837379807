/*
 * Builds the packet consumer from the root classifier, consumer actions, shared communicator state
 * and utilities, and returns it only as an IPacketCommunicator.
 */
using Dorroro.Scanner.Communication.PacketConsuming;
using Dorroro.Scanner.Communication.PacketConsuming.Domain;
using Dorroro.Scanner.Infrastructure;

namespace Dorroro.Scanner.Communication.Factories
{
    public class PacketConsumerFactory
    {
        public IPacketCommunicator Create(IPacketClassifier packetClassifier, IPacketConsumerActions actions, IPacketCommunicatorState state, IScannerUtilities scannerUtilities)
        {
            return new PacketConsumer(packetClassifier, actions, state, scannerUtilities);
        }
    }
}
