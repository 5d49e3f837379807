/*
 * Holds three concurrent packet queues by priority, which PacketSender drains high first.
 * ResetQueues replaces all three with new instances, so code holding a reference to an old queue
 * keeps using that old queue.
 */
using PcapDotNet.Packets;
using System.Collections.Concurrent;

namespace Dorroro.Scanner.Communication
{
    public class ScannerCommunication : IScannerCommunication
    {
        public ScannerCommunication()
        {
            ResetQueues();
        }

        public ConcurrentQueue<Packet> HighBuffer { get; private set; }
        public ConcurrentQueue<Packet> AboveNormalBuffer { get; private set; }
        public ConcurrentQueue<Packet> NormalBuffer { get; private set; }

        public void ResetQueues()
        {
            NormalBuffer = new ConcurrentQueue<Packet>();
            AboveNormalBuffer = new ConcurrentQueue<Packet>();
            HighBuffer = new ConcurrentQueue<Packet>();
        }
    }
}
