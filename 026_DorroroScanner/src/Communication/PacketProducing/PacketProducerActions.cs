/*
 * Holds the producer's callbacks. ProducerCompleted receives an Exception, and the other three
 * start as empty lambdas, so they can be invoked before they are assigned.
 */
using Velteza.Scanner.Domain.Interfaces;
using System;

namespace Dorroro.Scanner.Communication.PacketProducing
{
    public class PacketProducerActions : IPacketProducerActions
    {
        public PacketProducerActions()
        {
            ProducerCompleted = (e) => { };
            ProducerStarted = () => { };
            ProducerStart = () => { };
            StopPacketConsumer = () => { };
        }

        public Action<Exception> ProducerCompleted { get; set; }
        public Action ProducerStarted { get; set; }
        public Action ProducerStart { get; set; }
        public Action StopPacketConsumer { get; set; }

        /// <summary>
        /// Has no default in the constructor, so it stays null until a handler is assigned.
        /// </summary>
        public Action SendPackets { get; set; }     
    }
}
