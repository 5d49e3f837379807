namespace Velteza.Network.Communication.Domain.NetworkCapture
{
    public class NetworkCaptureUtilities : INetworkCaptureUtilities
    {
        /// <summary>
        /// There is no setter, so every holder changes this one object.
        /// </summary>
        public INetworkCaptureSettings Settings { get; } = new NetworkCaptureSettings();
    }
}
