namespace Velteza.Network.Communication.Domain.NetworkCapture
{
    public class NetworkCaptureSettings : INetworkCaptureSettings
    {
        public string CapturePath { get; set; } = string.Empty;

        public bool IsOverwriteAllowed { get; set; }

        public int MaxFileSizeInMegaBytes { get; set; }

        public int MaxNumberOfFiles { get; set; }
    }
}
