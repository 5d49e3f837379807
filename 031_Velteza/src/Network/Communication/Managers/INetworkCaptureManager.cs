namespace Velteza.Network.Communication.Managers
{
    /// <summary>
    /// Writes the frames of the communication channel to capture files.
    /// </summary>
    public interface INetworkCaptureManager
    {
        void PauseCapture();

        void ResumeCapture();

        /// <summary>
        /// Closes the file so that it can be read and moved.
        /// </summary>
        void CloseCapture(string capturePath);

        /// <summary>
        /// Forgets the file; it stays on disk.
        /// </summary>
        void RemoveCapture(string capturePath);
    }
}
