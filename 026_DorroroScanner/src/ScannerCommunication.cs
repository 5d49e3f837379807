/*
 * Declares the device-callback type and the interfaces the communication layer shares: a
 * communicator started and stopped on a selected device, a mutable state record shared between
 * components, and three named packet queues.
 */
using System.Collections.Concurrent;
using PcapDotNet.Core;
using PcapDotNet.Packets;
using PcapDotNet.Packets.Arp;
using PcapDotNet.Packets.Ethernet;
using PcapDotNet.Packets.IpV4;
using PcapDotNet.Packets.Pn;
using PcapDotNet.Packets.Transport;

namespace Dorroro.Scanner
{
    public delegate void AddDeviceCallback(string macAddress, string sourceIpAddress, string destinationIpAddress);
}

namespace Dorroro.Scanner.Communication
{
    public interface IPacketCommunicator
    {
        IPacketDevice SelectedDevice { get; set; }

        void StartCommunication(IPacketDevice selectedDevice);

        void StopCommunication();
    }

    /// <summary>
    /// One instance is read and written by several components; PacketCaptureController, for
    /// example, toggles IsCapturing and opens dumps through ConsumerCommunicator.
    /// </summary>
    public interface IPacketCommunicatorState
    { 
        bool IsRunning { get; set; }
        bool IsStopped { get; set; }
        bool IsStartPending { get; set; }
        bool IsChangedAdapter { get; set; }
        bool BlockProcessing { get; set; }
        bool IsCapturing { get; set; }
        int OutputSleepTime { get; set; }
        int OutputBufferSize { get; set; }
        int OutputMaxTraffic { get; set; }
        int OutputBufferLength { get; set; }
        PacketCommunicator ConsumerCommunicator { get; set; }
        PacketCommunicator ProducerCommunicator { get; set; }
        bool OutputIsInSlowMode { get; set; }
    }

    
    public interface IScannerCommunication
    {
        /// <summary>
        /// ConcurrentQueue lets separate threads enqueue and dequeue packets without extra locking.
        /// </summary>
        ConcurrentQueue<Packet> HighBuffer { get; }
        ConcurrentQueue<Packet> AboveNormalBuffer { get; }
        ConcurrentQueue<Packet> NormalBuffer { get; }
        void ResetQueues();
    }
}
