using PcapDotNet.Packets;
using Dorroro.Scanner.Infrastructure;

namespace Dorroro.Scanner.Communication.PacketConsuming.Domain
{
    /// <summary>
    /// Chain-of-responsibility node: a packet that passes IsValid is handled here, otherwise it
    /// moves to NextClassifier. Handlers that dispatch further use SubClassifier.
    /// </summary>
    public abstract class PacketClassifier : IPacketClassifier
    {
        /// <summary>
        /// Gets the next classifier.
        /// </summary>
        /// <value>
        /// The next classifier.
        /// </value>
        public IPacketClassifier NextClassifier { get; private set; }

        /// <summary>
        /// Gets the sub classifier.
        /// </summary>
        /// <value>
        /// The child classifier.
        /// </value>
        public IPacketClassifier SubClassifier { get; private set; }

        public IScannerProcessors ScannerProcessors { get; private set; }

        protected PacketClassifier(IScannerProcessors scannerProcessors)
        {
            this.ScannerProcessors = scannerProcessors;
        }

        /// <summary>
        /// Registers the next classifier.
        /// </summary>
        /// <param name="nextClassifier">The next classifier.</param>
        /// <returns></returns>
        public IPacketClassifier RegisterNextClassifier(IPacketClassifier nextClassifier)
        {
            this.NextClassifier = nextClassifier;
            // Returns the registered classifier, not this one, so calls can be chained to build
            // the list in order.
            return nextClassifier;
        }

        /// <summary>
        /// Registers the sub classifier.
        /// </summary>
        /// <param name="subClassifier">The child classifier.</param>
        /// <returns></returns>
        public IPacketClassifier RegisterSubClassifier(IPacketClassifier subClassifier)
        {
            this.SubClassifier = subClassifier;
            // Also returns the child, so the sub-chain can be built by chaining
            // RegisterNextClassifier off the result.
            return subClassifier;
        }

        public void Classify(Packet packet)
        {
            if (this.IsValid(packet))
            {
                this.Handle(packet);
            }
            else
            {
                // NextClassifier is never null-checked, so every chain must end in a classifier
                // whose IsValid always returns true, such as EndClassifier.
                this.NextClassifier.Classify(packet);
            }
        }

        public abstract bool IsValid(Packet packet);

        public abstract void Handle(Packet packet);
    }
}
