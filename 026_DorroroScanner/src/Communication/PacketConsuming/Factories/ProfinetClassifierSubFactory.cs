/*
 * Builds the Profinet classifier, whose sub-chain tries DCP identify, then DCP get/set, then an
 * EndClassifier that takes any other Profinet frame.
 */
using Dorroro.Scanner.Communication.PacketConsuming.Classifiers;
using Dorroro.Scanner.Communication.PacketConsuming.Domain;
using Dorroro.Scanner.Infrastructure;

namespace Dorroro.Scanner.Communication.PacketConsuming.Factories
{
    public class ProfinetClassifierSubFactory : IClassifierFactory
    {
        public IPacketClassifier Create(IScannerProcessors scannerProcessors)
        {
            var profinetIdentifier = new ProfinetClassifier(scannerProcessors);
            // RegisterSubClassifier returns the identify classifier, so the following calls chain
            // after it rather than after profinetIdentifier, whose NextClassifier is left unset.
            profinetIdentifier
                .RegisterSubClassifier(new DcpIdentifyClassifier(scannerProcessors)) // DCP Ident Request and Response
                .RegisterNextClassifier(new DcpGetSetClassifier(scannerProcessors)) // DCP Get Set
                .RegisterNextClassifier(new EndClassifier(scannerProcessors));
            return profinetIdentifier;
        }
    }
}
