namespace Velteza.Scanner.ProfiEnergy.Interfaces
{
    /// <summary>
    /// The scanner's PROFIenergy part for devices reached over PNIO.
    /// </summary>
    public interface IProfiEnergyScannerManager
    {
        IPeBasicCommunicationManager CommunicationManager { get; }
    }
}
