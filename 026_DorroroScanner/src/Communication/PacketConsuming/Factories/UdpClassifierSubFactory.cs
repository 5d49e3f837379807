/*
 * Builds the UDP classifier and its sub-chain; the order decides which processor gets a packet,
 * because the first classifier that accepts it handles it.
 */
using Dorroro.Scanner.Communication.PacketConsuming.Classifiers;
using Dorroro.Scanner.Communication.PacketConsuming.Domain;
using Dorroro.Scanner.Infrastructure;

namespace Dorroro.Scanner.Communication.PacketConsuming.Factories
{
    public class UdpClassifierSubFactory : IClassifierFactory
    {
        public IPacketClassifier Create(IScannerProcessors scannerProcessors)
        {
            var udpClassifier = new UdpClassifier(scannerProcessors);
            // Implicit read sits before PnioClassifier: an implicit read with a known request goes
            // to the read-implicit processor, while one without falls through, and PnioClassifier
            // may still take it through IsPnio.
            udpClassifier.RegisterSubClassifier(new SnmpClassifier(scannerProcessors))
                .RegisterNextClassifier(new EpmClassifier(scannerProcessors))
                .RegisterNextClassifier(new PnioCmImplicitReadClassifier(scannerProcessors))
                .RegisterNextClassifier(new PnioClassifier(scannerProcessors))
                .RegisterNextClassifier(new EndClassifier(scannerProcessors));
            return udpClassifier;
        }
    }
}
