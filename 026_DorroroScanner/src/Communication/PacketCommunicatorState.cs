/*
 * Holds the run flags, output settings and the two pcap communicators that the packet producer and
 * consumer share through IPacketCommunicatorState. Every setter of an output setting recomputes
 * OutputBufferLength right away, so PacketSender always reads a length that matches the last
 * change. The result depends only on OutputBufferSize and OutputMaxTraffic; changing the sleep
 * time or slow mode only triggers the same recalculation.
 */
using PcapDotNet.Core;

namespace Dorroro.Scanner.Communication
{
    public class PacketCommunicatorState : IPacketCommunicatorState
    {
        #region Public properties
        public bool IsRunning { get; set; }
        public bool IsStopped { get; set; }
        public bool IsStartPending { get; set; }
        public bool IsChangedAdapter { get; set; }
        public bool BlockProcessing { get; set; }
        public bool IsCapturing { get; set; }
        #endregion
        #region Public log properties
        int outputSleepTime;
        public int OutputSleepTime
        {
            get { return outputSleepTime; }
            set
            {
                outputSleepTime = value;
                CalculateOutputBufferLength();
            }
        }
        int outputBufferSize;
        public int OutputBufferSize
        {
            get { return outputBufferSize; }
            set
            {
                outputBufferSize = value;
                CalculateOutputBufferLength();
            }
        }
        int outputMaxTraffic;
        public int OutputMaxTraffic
        {
            get { return outputMaxTraffic; }
            set
            {
                outputMaxTraffic = value;
                CalculateOutputBufferLength();
            }
        }
        bool outputIsInSlowMode;
        public bool OutputIsInSlowMode
        {
            get { return outputIsInSlowMode; }
            set
            {
                outputIsInSlowMode = value;
                CalculateOutputBufferLength();
            }
        }
        /// <summary>
        /// Has a public setter, but any later change to the four output settings above overwrites a
        /// value assigned here directly.
        /// </summary>
        public int OutputBufferLength { get; set; }
        #endregion

        #region Public packet communicator
        public PacketCommunicator ConsumerCommunicator { get; set; }
        public PacketCommunicator ProducerCommunicator { get; set; }
        #endregion

        /// <summary>
        /// A buffer size of exactly 1 forces a length of 1. Otherwise the length is
        /// OutputMaxTraffic divided by 1000 with integer division: for example, 1,500,000 gives
        /// 1500, and anything below 1000 gives 0.
        /// </summary>
        void CalculateOutputBufferLength()
        {
            if (this.OutputBufferSize == 1)
            {
                this.OutputBufferLength = 1;
                return;
            }
            this.OutputBufferLength = this.OutputMaxTraffic / 1000;
        }
    }
}
