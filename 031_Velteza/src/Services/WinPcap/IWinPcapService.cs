namespace Velteza.Services.WinPcap
{
    /// <summary>
    /// The capture driver service as the container hands it out; <see cref="WinPcapService"/> does
    /// the checks.
    /// </summary>
    public interface IWinPcapService
    {
    }
}
