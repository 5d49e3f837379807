/*
 * Defines a packet classifier linked into a tree: each node has a next classifier at its level and
 * a sub-classifier beneath it, tests packets with IsValid, then classifies and handles them.
 */
namespace Dorroro.Scanner.Communication.PacketConsuming.Domain {
    using PcapDotNet.Packets;
    using Dorroro.Scanner.Infrastructure;

    public interface IPacketClassifier {
        IScannerProcessors ScannerProcessors { get; }
        IPacketClassifier NextClassifier { get; }
        IPacketClassifier SubClassifier { get; }
        /// <summary>
        /// Both registration methods return a classifier, so calls can be chained in one
        /// expression.
        /// </summary>
        IPacketClassifier RegisterNextClassifier(IPacketClassifier nextClassifier);
        IPacketClassifier RegisterSubClassifier(IPacketClassifier subClassifier);
        bool IsValid(Packet packet);
        void Classify(Packet packet);
        void Handle(Packet packet);
    }
}
