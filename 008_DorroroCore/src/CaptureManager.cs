/*
 * Drives network capture into pcap files and replays pcapng capture files through plugin
 * callbacks. Starting, stopping and removing a capture all go through the network core manager's
 * capture manager and its shared settings, with isCaptureRunning guarding start and stop. Plugins
 * register frame, initializing and post-processing callbacks by name, but a callback only fires
 * once its plugin is also on the active list. ProcessCaptureFile walks every block, hands each
 * packet block to the active frame callbacks and raises progress events;
 * TriggerPostProcessingCallbacks then runs the post-processing step and raises ProcessingFinished.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

using PcapDotNet.Packets;

using Dorroro.Common.CaptureManager;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Types;
using Dorroro.PcapngProcessing;

using Velteza.Scanner.Common.Interfaces;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;
using Velteza.Scanner.Processing.Domain;
using Velteza.Scanner.Processing.Parameters.Dcp;

namespace Dorroro.Core
{
    public class CaptureManager : ICaptureManager
    {
        public event EventHandler<ProcessingFinishedEventArgs> ProcessingFinished;
        public event EventHandler<ProgressUpdatedEventArgs> ProgressUpdated;

        private readonly INetworkCoreManager networkCoreManager;
        /// <summary>
        /// Keyed by plugin name; registering again under the same name replaces the stored
        /// callback.
        /// </summary>
        private readonly Dictionary<string, FrameProcessCallback> frameCallbacks = new Dictionary<string, FrameProcessCallback>();
        private readonly Dictionary<string, PostProcessingCallback> postProcessCallbacks = new Dictionary<string, PostProcessingCallback>();
        private readonly Dictionary<string, InitializeCallback> initializeCallbacks = new Dictionary<string, InitializeCallback>();
        /// <summary>
        /// Names of plugins whose callbacks may run; all three callback dictionaries are filtered
        /// by this list, so a callback registered without RegisterAllCallbacks stays silent.
        /// </summary>
        private readonly List<string> activePlugins = new List<string>();

        private bool isCaptureRunning;

        /// <summary>
        /// Progress denominator: the larger of the enhanced and nanosecond packet block counts in
        /// the file being processed.
        /// </summary>
        private double frameCount;
        /// <summary>
        /// Counts packet blocks handed to callbacks so far; other block types do not advance it.
        /// </summary>
        private double frameCounter;
        private int currentPercentage;
        /// <summary>
        /// File name passed to every frame callback while ProcessCaptureFile runs.
        /// </summary>
        private string processedFile;

        public CaptureManager(INetworkCoreManager networkCoreManager)
        {
            this.networkCoreManager = networkCoreManager;
        }

        public bool IsCaptureRunning
        {
            get { return isCaptureRunning; }
        }

        public bool ProcessingCancelled { get; set; }

        /// <summary>
        /// Writes the size and count limits and disables overwriting in the shared capture settings
        /// before starting; nothing here resets them, so later calls to the one-argument overload
        /// reuse these values.
        /// </summary>
        public void StartCapture(string filename, uint maxNumberOfFiles, uint maxFileSizeInMegaBytes)
        {
            networkCoreManager.NetworkCaptureUtilities.Settings.IsOverwriteAllowed = false;
            networkCoreManager.NetworkCaptureUtilities.Settings.MaxFileSizeInMegaBytes = maxFileSizeInMegaBytes;
            networkCoreManager.NetworkCaptureUtilities.Settings.MaxNumberOfFiles = maxNumberOfFiles;

            StartCapture(filename);
        }

        public void StartCapture(string filename)
        {
            // Does nothing while a capture is running, so a second start with another file name
            // keeps recording to the first file.
            if (!isCaptureRunning)
            {
                // close, remove and resume capture
                isCaptureRunning = true;
                // Capture is paused and any file under this name is closed and removed before the
                // path is set, and only then resumed, so resumed frames go to a fresh file at the
                // new path.
                networkCoreManager.NetworkCaptureManager.PauseCapture();
                networkCoreManager.NetworkCaptureManager.CloseCapture(filename);
                networkCoreManager.NetworkCaptureManager.RemoveCapture(filename);
                networkCoreManager.NetworkCaptureUtilities.Settings.CapturePath = filename;
                networkCoreManager.NetworkCaptureManager.ResumeCapture();
            }
        }

        public void StopCapture(string filename)
        {
            if (isCaptureRunning)
            {
                isCaptureRunning = false;
                // Pausing comes before clearing CapturePath, so no frames are written without a
                // target; StartCapture sets a new path before resuming.
                networkCoreManager.NetworkCaptureManager.PauseCapture();
                networkCoreManager.NetworkCaptureUtilities.Settings.CapturePath = string.Empty;

                // Close the capture file !!!!!!!
                // Otherwise you can't open the file in wireshark, until the capture is finished
                networkCoreManager.NetworkCaptureManager.CloseCapture(filename);
            }
        }

        /// <summary>
        /// Leaves capture paused; nothing here resumes it, and StartCapture is the method that
        /// resumes recording.
        /// </summary>
        public void RemoveCapture(string filename)
        {
            networkCoreManager.NetworkCaptureManager.PauseCapture();
            networkCoreManager.NetworkCaptureManager.CloseCapture(filename);
            networkCoreManager.NetworkCaptureManager.RemoveCapture(filename);
        }

        /// <summary>
        /// Returns the full path of the .pcap file with the latest write time, or an empty string
        /// when the directory is missing or holds none. The extension test is an exact,
        /// case-sensitive match, so .PCAP or .pcapng files are ignored.
        /// </summary>
        public string GetLastCaptureFile(string directory)
        {
            string newestDiagFile = string.Empty;

            if (Directory.Exists(directory))
            {
                // check all diag files in diag directory
                string[] diagFileNames = Directory.GetFiles(directory);

                List<FileInfo> diagFiles =
                    diagFileNames
                    .Select(p => new FileInfo(p))
                    .Where(p => p.Extension == ".pcap")
                    .OrderBy(p => p.LastWriteTime.Ticks).ToList();

                if (diagFiles.Any())
                {
                    // The list is sorted ascending by write time, so the last entry is the newest.
                    newestDiagFile = diagFiles.Last().FullName;
                }
            }
            return newestDiagFile;
        }

        /// <summary>
        /// Prunes the directory down to its newest .pcap file and returns a new path named Diag_
        /// plus the local time as yyyyMMdd-HHmmss; the file itself is not created here. Returns an
        /// empty string when the directory does not exist.
        /// </summary>
        public string GetNextCaptureFile(string directory)
        {
            string fileName = string.Empty;

            if (Directory.Exists(directory))
            {
                // check all diag files in diag directory
                string[] diagFileNames = Directory.GetFiles(directory);

                // read all files in store diag data path directory
                List<FileInfo> diagFiles =
                    diagFileNames
                    .Select(p => new FileInfo(p))
                    .Where(p => p.Extension == ".pcap")
                    .OrderByDescending(p => p.LastWriteTime.Ticks).ToList();

                // if two or more files found, delete all older files
                if (diagFiles.Count >= 2)
                {
                    // delete all files beside the newest one
                    foreach (FileInfo file in diagFiles.Skip(1))
                    {
                        // Each deletion goes through RemoveCapture, which pauses capture and
                        // closes the file first; with three .pcap files, the two older ones are
                        // removed and the newest is kept.
                        RemoveCapture(file.FullName);
                    }
                }

                // get filename of new capture file
                string timestamp = DateTime.Now.ToString("yyyyMMdd-HHmmss");

                fileName = Path.Combine(directory, $"Diag_{timestamp}.pcap");
            }

            return fileName;
        }

        /// <summary>
        /// Resets the cancel flag and the progress counters, then reads every block of the file in
        /// order. ProcessingFinished is not raised here; TriggerPostProcessingCallbacks does that.
        /// </summary>
        public void ProcessCaptureFile(string filename)
        {
            ProcessingCancelled = false;
            processedFile = filename;

            Reader reader = new Reader(filename);

            InterfaceDescriptionBlock lastInterfaceDescription = null;

            var enhancedPackets = reader.AllBlocks.Where(b => b is EnhancedPacketBlock);
            var nanoPackets = reader.AllBlocks.Where(b => b is NanosecondPacketBlock);

            // The larger count is the progress total; a file holding only one packet block kind
            // gets that kind's count.
            frameCount = Math.Max(enhancedPackets.Count(), nanoPackets.Count());

            frameCounter = 0;
            currentPercentage = 0;

            foreach (BlockBase block in reader.AllBlocks)
            {
                // After CancelProcessing the loop still walks the remaining blocks but skips them,
                // so the reader is still closed at the end.
                if (!ProcessingCancelled)
                {
                    InterfaceDescriptionBlock newInterfaceDescription = block as InterfaceDescriptionBlock;
                    if (newInterfaceDescription != null)
                    {
                        // Each packet block takes its timestamp from the most recent interface
                        // description block read before it.
                        lastInterfaceDescription = newInterfaceDescription;
                    }

                    // Both helpers are called for every block, but each acts only when the block
                    // has its own type, so at most one of them handles it.
                    CreateEnhancedPacketBlock(lastInterfaceDescription, block);
                    CreateNanoPacketBlock(lastInterfaceDescription, block);

                    OnProcessingFrameFinished(filename);
                }
            }
            reader.CloseFile();
        }

        private void CreateEnhancedPacketBlock(InterfaceDescriptionBlock interfaceDescription, BlockBase block)
        {
            EnhancedPacketBlock packetBlock = block as EnhancedPacketBlock;

            if (packetBlock != null)
            {
                byte[] data = packetBlock.Data;
                DateTime timestamp = packetBlock.GetTimestamp(interfaceDescription);
                long timestampInNanoseconds = packetBlock.GetTimestampInNanoseconds(interfaceDescription);

                Packet packet = new Packet(data, timestamp, DataLink.Ethernet);

                // ToList takes a snapshot, so a callback may register or unregister plugins during
                // the loop without breaking the enumeration.
                foreach (var callback in frameCallbacks.ToList())
                {
                    if (activePlugins.Contains(callback.Key))
                    {
                        callback.Value.Invoke(packet, processedFile, timestampInNanoseconds);
                    }
                }

                frameCounter++;
            }
        }

        private void CreateNanoPacketBlock(InterfaceDescriptionBlock interfaceDescription, BlockBase block)
        {
            NanosecondPacketBlock packetBlock = block as NanosecondPacketBlock;

            if (packetBlock != null)
            {
                byte[] data = packetBlock.Data;
                DateTime timestamp = packetBlock.GetTimestamp(interfaceDescription);
                // Unlike the enhanced block, the nanosecond time is read without the interface
                // description.
                long timestampInNanoseconds = packetBlock.GetTimestampInNanoseconds();

                Packet packet = new Packet(data, timestamp, DataLink.Ethernet);

                foreach (var callback in frameCallbacks.ToList())
                {
                    if (activePlugins.Contains(callback.Key))
                    {
                        callback.Value.Invoke(packet, processedFile, timestampInNanoseconds);
                    }
                }

                frameCounter++;
            }
        }

        public void RegisterFrameCallback(string pluginName, FrameProcessCallback cb)
        {
            // Indexer assignment replaces any callback already stored for this plugin instead of
            // throwing on a duplicate key.
            frameCallbacks[pluginName] = cb;
        }

        public void UnregisterFrameCallback(string pluginName)
        {
            frameCallbacks.Remove(pluginName);
        }

        public void RegisterPostProcessingCallback(string pluginName, PostProcessingCallback cb)
        {
            postProcessCallbacks[pluginName] = cb;
        }

        public void UnregisterPostProcessingCallback(string pluginName)
        {
            postProcessCallbacks.Remove(pluginName);
        }

        /// <summary>
        /// Only callbacks of active plugins run; ProcessingFinished is raised afterwards even when
        /// none ran.
        /// </summary>
        public void TriggerPostProcessingCallbacks()
        {
            foreach (var callback in postProcessCallbacks.ToList())
            {
                if (activePlugins.Contains(callback.Key))
                {
                    callback.Value.Invoke();
                }
            }

            OnProcessingFinished();
        }

        public void RegisterInitializingCallback(string pluginName, InitializeCallback cb)
        {
            initializeCallbacks[pluginName] = cb;
        }

        public void UnregisterInitializingCallback(string pluginName)
        {
            initializeCallbacks.Remove(pluginName);
        }

        public void TriggerInitializingCallbacks()
        {
            foreach (var callback in initializeCallbacks.ToList())
            {
                if (activePlugins.Contains(callback.Key))
                {
                    callback.Value.Invoke();
                }
            }
        }

        /// <summary>
        /// Adds the plugin to the active list once, ignoring duplicates; its callbacks must still
        /// be registered separately.
        /// </summary>
        public void RegisterAllCallbacks(string pluginName)
        {
            if (!activePlugins.Contains(pluginName))
            {
                activePlugins.Add(pluginName);
            }
        }

        /// <summary>
        /// Removes the plugin from the active list but keeps its stored callbacks, so adding it
        /// again reactivates them.
        /// </summary>
        public void UnregisterAllCallbacks(string pluginName)
        {
            if (activePlugins.Contains(pluginName))
            {
                activePlugins.Remove(pluginName);
            }
        }

        public CaptureFile OpenCaptureFile(string path)
        {
            throw new NotSupportedException();
        }

        public void SaveFrameToCaptureFile(CaptureFile file, Packet frame)
        {
            throw new NotSupportedException();
        }

        public void CancelProcessing()
        {
            ProcessingCancelled = true;
        }

        /// <summary>
        /// Raises ProgressUpdated only when the whole percentage has grown by at least one. With
        /// frameCount 200, the second packet gives 2/200*100 = 1, so an event with 1 is raised; the
        /// third gives 1.5, truncated to 1, so none is. Non-packet blocks leave frameCounter
        /// unchanged and raise nothing.
        /// </summary>
        private void OnProcessingFrameFinished(string fileName)
        {
            int newPercentage = (int)((frameCounter / frameCount) * 100);

            if ((newPercentage - currentPercentage) >= 1)
            {
                if (ProgressUpdated != null)
                {
                    ProgressUpdatedEventArgs args = new ProgressUpdatedEventArgs(newPercentage, fileName);
                    ProgressUpdated(this, args);
                }

                currentPercentage = newPercentage;

                // Blocks the processing thread for 10 ms after each raised progress step, so there
                // is roughly one pause per percent of the file.
                Thread.Sleep(10);
            }
        }

        private void OnProcessingFinished()
        {
            if (ProcessingFinished != null)
            {
                ProcessingFinishedEventArgs args = new ProcessingFinishedEventArgs();
                ProcessingFinished(this, args);
            }
        }
    }
}
