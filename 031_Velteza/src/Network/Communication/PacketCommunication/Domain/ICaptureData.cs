namespace Velteza.Network.Communication.PacketCommunication.Domain
{
    /// <summary>
    /// Where the first frame of an exchange stands in a capture file.
    /// </summary>
    public interface ICaptureData
    {
        int CaptureIndex { get; }

        string CapturePath { get; }
    }
}
