/*
 * Builds a packet classifier from the scanner processors passed to it.
 */
namespace Dorroro.Scanner.Communication.PacketConsuming.Factories {
    using Dorroro.Scanner.Communication.PacketConsuming.Domain;
    using Dorroro.Scanner.Infrastructure;

    public interface IClassifierFactory {
        IPacketClassifier Create(IScannerProcessors scannerProcessors);
    }
}
