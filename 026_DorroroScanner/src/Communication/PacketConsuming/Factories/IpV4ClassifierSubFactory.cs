/*
 * Builds the IPv4 classifier with a sub-chain made of the UDP classifier (which carries its own
 * sub-chain), the ICMP classifier and a closing EndClassifier.
 */
using Dorroro.Scanner.Communication.PacketConsuming.Classifiers;
using Dorroro.Scanner.Communication.PacketConsuming.Domain;
using Dorroro.Scanner.Infrastructure;

namespace Dorroro.Scanner.Communication.PacketConsuming.Factories
{
    public class IpV4ClassifierSubFactory : IClassifierFactory
    {
        public IPacketClassifier Create(IScannerProcessors scannerProcessors)
        {
            var ipV4Identifier = new IpV4Classifier(scannerProcessors);
            // Each Register call returns its argument, so the later links hang off the UDP
            // classifier; the IPv4 classifier's own NextClassifier stays unset here.
            ipV4Identifier.RegisterSubClassifier(
                new UdpClassifierSubFactory().Create(scannerProcessors))
                .RegisterNextClassifier(new IcmpClassifier(scannerProcessors))
                .RegisterNextClassifier(new EndClassifier(scannerProcessors));
            return ipV4Identifier;
        }
    }
}
