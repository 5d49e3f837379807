namespace Dorroro.IoCheckerApplication
{
    /// <summary>
    /// The IO check of devices, driven through the PCIOX controller server.
    /// </summary>
    public interface IIoCheckPcioxManager : IIoCheckManager
    {
    }
}
