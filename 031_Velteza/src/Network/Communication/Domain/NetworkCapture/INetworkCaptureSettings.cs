namespace Velteza.Network.Communication.Domain.NetworkCapture
{
    /// <summary>
    /// Where and how much the capture writes.
    /// </summary>
    public interface INetworkCaptureSettings
    {
        /// <summary>
        /// The file every frame sent and received is written to; empty writes none.
        /// </summary>
        string CapturePath { get; set; }

        bool IsOverwriteAllowed { get; set; }

        int MaxFileSizeInMegaBytes { get; set; }

        int MaxNumberOfFiles { get; set; }
    }
}
