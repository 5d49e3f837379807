namespace Velteza.Services.WinPcap
{
    /// <summary>
    /// Registers the capture driver service in the container.
    /// </summary>
    public class WinPcapServiceWrapper : IWinPcapService
    {
    }
}
