/*
 * Mirrors the consumer callbacks on the producer side; only completion carries an Exception, and
 * one callback stops the consumer.
 */
namespace Dorroro.Scanner.Communication.PacketProducing {
    using System;

    public interface IPacketProducerActions {
        Action ProducerStarted { get; }
        Action<Exception> ProducerCompleted { get; }
        Action ProducerStart { get; }
        Action StopPacketConsumer { get; }
    }
}
