namespace Velteza.Scanner.ProfiEnergy.Interfaces
{
    using Velteza.Scanner.Common.Interfaces;

    /// <summary>
    /// Carries PROFIenergy requests over the scanner's network core (PNIO records).
    /// </summary>
    public interface IPeBasicCommunicationManager
    {
        IScannerNetworkCoreManager NetworkCoreManager { get; }
    }
}
