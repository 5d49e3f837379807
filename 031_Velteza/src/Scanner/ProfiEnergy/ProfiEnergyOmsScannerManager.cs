namespace Velteza.Scanner.ProfiEnergy
{
    using System;
    using Velteza.Scanner.ProfiEnergy.Interfaces;

    /// <summary>
    /// The scanner's PROFIenergy part for devices reached over OMS.
    /// </summary>
    public class ProfiEnergyOmsScannerManager : IProfiEnergyOmsScannerManager
    {
        public ProfiEnergyOmsScannerManager(IPeOmsCommunicationManager communicationManager)
        {
            CommunicationManager = communicationManager ?? throw new ArgumentNullException(nameof(communicationManager));
        }

        public IPeOmsCommunicationManager CommunicationManager { get; }
    }
}
