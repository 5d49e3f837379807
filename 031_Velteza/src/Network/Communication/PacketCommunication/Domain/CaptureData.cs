namespace Velteza.Network.Communication.PacketCommunication.Domain
{
    public class CaptureData : ICaptureData
    {
        public CaptureData(int captureIndex, string capturePath)
        {
            this.CaptureIndex = captureIndex;
            this.CapturePath = capturePath;
        }

        public int CaptureIndex { get; }

        public string CapturePath { get; }
    }
}
