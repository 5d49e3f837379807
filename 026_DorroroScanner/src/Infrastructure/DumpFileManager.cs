using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using PcapDotNet.Core;
using PcapDotNet.Packets;

namespace Dorroro.Scanner.Infrastructure
{
    public class DumpFile
    {
        public string Path { get; set; }
        public PacketDumpFile File { get; set; }
        /// <summary>
        /// Counts only packets written through Dump.
        /// </summary>
        public int PacketIndex { get; set; }

        /// <summary>
        /// Dumps the packet and increments PacketIndex
        /// </summary>
        /// <param name="packet">Packet to dump</param>
        public void Dump(Packet packet)
        {
            File.Dump(packet);
            PacketIndex++;
        }
    }

    /// <summary>
    /// Manages all files where packets can be saved to
    /// </summary>
    public class DumpFileManager
    {
        private readonly List<DumpFile> dumpFiles = new List<DumpFile>();
        private PacketCommunicator communicator;

        public DumpFileManager()
        {

        }

        /// <summary>
        /// Sets packet communicator where this filemanager dumps its packets to.
        /// If the communicator changes all files get closed!
        /// </summary>
        /// <param name="newCommunicator"></param>
        public void SetCommunicator(PacketCommunicator newCommunicator)
        {
            // CurrentDispatcher is the calling thread's own dispatcher. Callers on different
            // threads are therefore not serialized against each other.
            Dispatcher.CurrentDispatcher.Invoke(() =>
            {
                // Files opened on the old communicator are disposed without a flush.
                if (communicator != newCommunicator)
                {
                    this.communicator = newCommunicator;
                    foreach (var dumpFile in this.dumpFiles)
                    {
                        dumpFile.File.Dispose();
                    }
                    this.dumpFiles.Clear();
                }
            });
        }

        /// <summary>
        /// Get file with path if the file is not saved yet a new one gets opened.
        /// </summary>
        /// <param name="path"></param>
        public DumpFile GetFile(string path)
        {
            DumpFile file = null;
            Dispatcher.CurrentDispatcher.Invoke(() =>
            {
                // The path match is case-sensitive, so paths that differ only in letter case open
                // separate files.
                file = this.dumpFiles.FirstOrDefault(p => p.Path.Equals(path, StringComparison.InvariantCulture));
                if (file == null)
                {
                    // This throws if no communicator has been set yet.
                    file = new DumpFile() { Path = path, File = this.communicator.OpenDump(path) };
                    this.dumpFiles.Add(file);
                }
            });
            return file;
        }

        /// <summary>
        /// Flushes and closes the file with the given path
        /// </summary>
        /// <param name="path">Path of file to close</param>
        public void CloseFile(string path)
        {
            Dispatcher.CurrentDispatcher.Invoke(() =>
            {
                var file = this.dumpFiles.FirstOrDefault(p => p.Path.Equals(path, StringComparison.InvariantCulture));
                if (file != null)
                {
                    // close
                    file.File.Flush();
                    file.File.Dispose();

                    // remove file from list
                    this.dumpFiles.Remove(file);
                }
            });
        }
    }
}
