/*
 * Exposes get-only callbacks for consumer start and completion, starting the consumer, and
 * stopping the packet producer.
 */
namespace Dorroro.Scanner.Communication.PacketConsuming {
    using System;

    public interface IPacketConsumerActions {
        Action ConsumerStarted { get; }
        Action ConsumerCompleted { get; }
        Action ConsumerStart { get; }
        Action StopPacketProducer { get; }
    }
}
