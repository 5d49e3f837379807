namespace Velteza.Network.Communication.Managers
{
    using System.Collections.Generic;
    using System.IO;

    using PcapDotNet.Core;
    using PcapDotNet.Packets;

    using Velteza.Network.Communication.Domain.NetworkCapture;

    /// <summary>
    /// Writes every frame sent and received to the file that the settings name, in pcap format.
    /// A full file (MaxFileSizeInMegaBytes) is started again when overwriting is allowed; otherwise
    /// the capture stops writing to it.
    /// </summary>
    public class NetworkCaptureManager : INetworkCaptureManager
    {
        private readonly INetworkCaptureUtilities utilities;
        /// <summary>
        /// Holds one open dump per path until CloseCapture removes it.
        /// </summary>
        private readonly Dictionary<string, CaptureFile> files = new Dictionary<string, CaptureFile>();
        private readonly object sync = new object();
        private bool isPaused;

        public NetworkCaptureManager(INetworkCaptureUtilities utilities)
        {
            this.utilities = utilities;
        }

        public void PauseCapture()
        {
            lock (this.sync)
            {
                this.isPaused = true;
            }
        }

        public void ResumeCapture()
        {
            lock (this.sync)
            {
                this.isPaused = false;
            }
        }

        public void CloseCapture(string capturePath)
        {
            lock (this.sync)
            {
                if (capturePath != null && this.files.TryGetValue(capturePath, out var file))
                {
                    file.Dump.Dispose();
                    this.files.Remove(capturePath);
                }
            }
        }

        public void RemoveCapture(string capturePath)
        {
            // CloseCapture takes the lock itself, so it runs before this block rather than inside
            // it.
            this.CloseCapture(capturePath);
            lock (this.sync)
            {
                if (this.utilities.Settings.CapturePath == capturePath)
                {
                    this.utilities.Settings.CapturePath = string.Empty;
                }
            }
        }

        /// <summary>
        /// Writes the frame, sent or received through the communicator, to the capture file and gives its index there; -1 when nothing is captured.
        /// </summary>
        public int Capture(PacketCommunicator communicator, Packet packet)
        {
            lock (this.sync)
            {
                var settings = this.utilities.Settings;
                if (this.isPaused || string.IsNullOrEmpty(settings.CapturePath))
                {
                    return -1;
                }

                // The File.Exists check guards only the first open. After that the file exists
                // because this manager created it.
                if (!this.files.TryGetValue(settings.CapturePath, out var file))
                {
                    // An existing file with overwriting off makes every call return -1 without
                    // writing.
                    if (File.Exists(settings.CapturePath) && !settings.IsOverwriteAllowed)
                    {
                        return -1;
                    }

                    file = new CaptureFile(communicator.OpenDump(settings.CapturePath));
                    this.files.Add(settings.CapturePath, file);
                }

                // A limit of 10 gives 10,485,760 bytes, and the frame that would cross it triggers
                // the rollover. Size counts frame bytes only.
                if (settings.MaxFileSizeInMegaBytes > 0 && file.Size + packet.Length > settings.MaxFileSizeInMegaBytes * 1024L * 1024L)
                {
                    if (!settings.IsOverwriteAllowed)
                    {
                        return -1;
                    }

                    // Reopening the same path starts it empty, and Count restarts at 0, so indexes
                    // refer to the new file.
                    file.Dump.Dispose();
                    file = new CaptureFile(communicator.OpenDump(settings.CapturePath));
                    this.files[settings.CapturePath] = file;
                }

                file.Dump.Dump(packet);
                // Flushing after every frame keeps the file readable while the capture runs.
                file.Dump.Flush();
                file.Size += packet.Length;
                // Returns the frame's index from 0 within the current file.
                return file.Count++;
            }
        }

        private class CaptureFile
        {
            public CaptureFile(PacketDumpFile dump)
            {
                this.Dump = dump;
            }

            public PacketDumpFile Dump { get; }

            public long Size { get; set; }

            public int Count { get; set; }
        }
    }
}
