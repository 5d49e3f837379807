namespace Dorroro.Common.Interfaces
{
    using System;
    using Types;
    using Events;
    using PcapDotNet.Packets;
    using CaptureManager;

    /// <summary>
    /// Interface for inversion of control between program and capture plugin.
    /// </summary>
    public interface ICaptureManager
    {
        #region Events

        #region Events

        /// <summary>
        /// The args carry no data, so a listener learns only that processing ended.
        /// </summary>
        event EventHandler<ProcessingFinishedEventArgs> ProcessingFinished;

        event EventHandler<ProgressUpdatedEventArgs> ProgressUpdated;

        #endregion

        #endregion

        #region Public Methods

        void StartCapture(string filename);

        /// <summary>
        /// File count and per-file size in megabytes are unsigned, so negative limits cannot be
        /// passed.
        /// </summary>
        void StartCapture(string filename, uint maxNumberOfFiles, uint maxFileSizeInMegaBytes);

        void StopCapture(string filename);

        void RemoveCapture(string filename);

        string GetLastCaptureFile(string directory);

        string GetNextCaptureFile(string directory);

        void CancelProcessing();

        /// <summary>
        /// Returns if capturing is actually running or not.
        /// </summary>
        bool IsCaptureRunning { get; }

        void ProcessCaptureFile(string filename);
        /// <summary>
        /// Callbacks are keyed by plugin name; the matching Unregister call takes the same name.
        /// </summary>
        void RegisterFrameCallback(string pluginName, FrameProcessCallback cb);
        void UnregisterFrameCallback(string pluginName);
        void RegisterPostProcessingCallback(string pluginName, PostProcessingCallback cb);
        void UnregisterPostProcessingCallback(string pluginName);
        void RegisterInitializingCallback(string pluginName, InitializeCallback cb);
        void UnregisterInitializingCallback(string pluginName);


        void TriggerPostProcessingCallbacks();
        void TriggerInitializingCallbacks();
        void RegisterAllCallbacks(string pluginName);
        void UnregisterAllCallbacks(string pluginName);

        /// <summary>
        ///     Open a capture-file to save frames.
        /// </summary>
        /// <param name="path">File to capture to.</param>
        CaptureFile OpenCaptureFile(string path);
        
        /// <summary>
        /// Saves a frame in the savefile.
        /// </summary>
        /// <param name="file"></param>
        /// <param name="frame"></param>
        void SaveFrameToCaptureFile(CaptureFile file, Packet frame);

        #endregion
    }
}
