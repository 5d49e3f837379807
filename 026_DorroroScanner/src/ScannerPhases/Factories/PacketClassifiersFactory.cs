/*
 * Builds the chain of packet classifiers that incoming packets pass through. The chain starts with
 * a MAC classifier, then adds ARP, the PROFINET and IPv4 classifiers built by their sub-factories,
 * LLDP, and an end classifier. Every classifier gets the same scanner processors, and the head of
 * the chain is returned.
 */
using Dorroro.Scanner.Communication.PacketConsuming.Classifiers;
using Dorroro.Scanner.Communication.PacketConsuming.Domain;
using Dorroro.Scanner.Communication.PacketConsuming.Factories;
using Dorroro.Scanner.Infrastructure;

namespace Dorroro.Scanner.ScannerPhases.Factories
{
    public class PacketClassifiersFactory : IClassifierFactory
    {
        public IPacketClassifier Create(IScannerProcessors scannerProcessors)
        {
            IPacketClassifier macClassifier = new MacClassifier(scannerProcessors);

            // Classifiers are registered in this order, with the end classifier last in the chain.
            macClassifier
                .RegisterNextClassifier(new ArpClassifier(scannerProcessors))
                .RegisterNextClassifier(new ProfinetClassifierSubFactory().Create(scannerProcessors))
                .RegisterNextClassifier(new IpV4ClassifierSubFactory().Create(scannerProcessors))
                .RegisterNextClassifier(new LldpClassifier(scannerProcessors))
                .RegisterNextClassifier(new EndClassifier(scannerProcessors));

            return macClassifier;
        }
    }
}
