namespace Velteza.Scanner.ProfiEnergy.Interfaces
{
    /// <summary>
    /// The scanner's PROFIenergy part for devices reached over OMS.
    /// </summary>
    public interface IProfiEnergyOmsScannerManager
    {
        IPeOmsCommunicationManager CommunicationManager { get; }
    }
}
