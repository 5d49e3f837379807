/*
 * Builds batches from the three priority queues in IScannerCommunication and transmits them
 * through the shared ProducerCommunicator. Each pass of the fill loop takes at most one packet
 * from each queue, in the order high, above normal, normal, until the batch reaches
 * OutputBufferLength or the queues are empty. A packet that would overflow the batch is kept and
 * becomes the first packet of the next call. After a send, later calls subtract the buffer length
 * from the bytes just sent and skip sending until that balance reaches zero or less. Slow mode
 * clears the balance, so every call sends.
 */
using System;
using PcapDotNet.Core;
using PcapDotNet.Packets;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Dorroro.Scanner.Communication.PacketProducing
{
    public class PacketSender : IPacketSender
    {
        private readonly IPacketCommunicatorState communicatorState;
        private readonly IScannerCommunication scannerCommunication;
        /// <summary>
        /// Throttle balance carried between calls. For example, with a length of 1000 and a
        /// 1400-byte batch, the next two calls leave 400 and then -600, and the fourth call sends
        /// again.
        /// </summary>
        private int lastBufferLength;
        /// <summary>
        /// Packet dequeued on an earlier call that did not fit. It is added first on the next
        /// sending call, without a size check.
        /// </summary>
        private Packet packetNotSent;
        private uint capLength;
        private int maxLength;
        private bool isBufferFull;

        public PacketSender(IPacketCommunicatorState communicatorState, IScannerCommunication scannerCommunication)
        {
            this.communicatorState = communicatorState;
            this.scannerCommunication = scannerCommunication;
        }

        public void SendPackets()
        {
            var packets = new List<Packet>();

            maxLength = communicatorState.OutputBufferLength;
            // Slow mode discards the balance, so this call is never skipped.
            lastBufferLength = communicatorState.OutputIsInSlowMode ? 0 : lastBufferLength;
            isBufferFull = false;
            capLength = 0;

            if (lastBufferLength <= 0)
            {
                if (packetNotSent != null)
                {
                    packets.Add(packetNotSent);
                    capLength += (uint)packetNotSent.Length;
                    packetNotSent = null;
                }

                while (!isBufferFull && maxLength > capLength && (scannerCommunication.HighBuffer.Any() || scannerCommunication.AboveNormalBuffer.Any() || scannerCommunication.NormalBuffer.Any()))
                {
                    AddPacket(scannerCommunication.HighBuffer, packets);
                    AddPacket(scannerCommunication.AboveNormalBuffer, packets);
                    AddPacket(scannerCommunication.NormalBuffer, packets);
                }

                // Records the bytes sent so that the following calls are throttled by that amount.
                if (capLength > 0 && packets.Count > 0)
                {
                    lastBufferLength = (int)capLength;

                    // The capacity is twice the data length, which leaves room for the per-packet
                    // header that the send buffer stores with each packet.
                    using (var sendBuffer = new PacketSendBuffer(capLength * 2))
                    {
                        try
                        {
                            foreach (var pac in packets.ToList())
                            {
                                sendBuffer.Enqueue(pac);
                            }
                        }
                        catch (Exception)
                        {

                        }

                        // The batch has already been dequeued at this point, so when the state is
                        // not running, these packets are not transmitted and are not put back.
                        if (communicatorState.IsRunning)
                        {

                            // Passing false sends the queued packets without waiting on their
                            // timestamps.
                            communicatorState.ProducerCommunicator.Transmit(sendBuffer, false);
                        }
                    }
                }
            }
            else
            {
                // Skipped call: works off the throttle balance by one buffer length.
                lastBufferLength -= maxLength;
            }
        }

        /// <summary>
        /// Dequeues one packet if possible. If it would push the batch past maxLength, it is held
        /// in packetNotSent, unless the batch is empty. An oversized first packet is still sent
        /// alone. Either way the batch is marked full. For example, with maxLength 1000 and 800
        /// bytes queued, a 300-byte packet is held.
        /// </summary>
        private void AddPacket(ConcurrentQueue<Packet> buffer, List<Packet> packets)
        {
            if (!isBufferFull && buffer.TryDequeue(out var packet))
            {
                if (packet.Length + capLength > maxLength)
                {
                    if (packets.Any())
                    {
                        packetNotSent = packet;
                    }
                    else
                    {
                        packets.Add(packet);
                        capLength += (uint)packet.Length;
                    }
                    isBufferFull = true;
                    return;
                }
                packets.Add(packet);
                capLength += (uint)packet.Length;
            }
        }
    }
}
