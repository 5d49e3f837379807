/*
 * Holds the consumer's callbacks. Each of the four starts as an empty lambda, so callers can
 * invoke any of them before real handlers are assigned without a null check.
 */
using Velteza.Scanner.Domain.Interfaces;
using System;

namespace Dorroro.Scanner.Communication.PacketConsuming
{
    public class PacketConsumerActions : IPacketConsumerActions
    {
        public PacketConsumerActions()
        {
            ConsumerCompleted = () => { };
            ConsumerStarted = () => { };
            ConsumerStart = () => { };
            StopPacketProducer = () => { };
        }

        public Action ConsumerCompleted { get; set; }
        public Action ConsumerStarted { get; set; }
        public Action ConsumerStart { get; set; }
        public Action StopPacketProducer { get; set; }
    }
}
