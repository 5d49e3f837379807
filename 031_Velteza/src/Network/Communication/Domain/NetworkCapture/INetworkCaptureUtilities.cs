namespace Velteza.Network.Communication.Domain.NetworkCapture
{
    /// <summary>
    /// The settings shared by the capture and its users.
    /// </summary>
    public interface INetworkCaptureUtilities
    {
        INetworkCaptureSettings Settings { get; }
    }
}
