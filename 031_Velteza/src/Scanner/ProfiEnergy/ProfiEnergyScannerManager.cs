namespace Velteza.Scanner.ProfiEnergy
{
    using System;
    using Velteza.Scanner.ProfiEnergy.Interfaces;

    /// <summary>
    /// The scanner's PROFIenergy part for devices reached over PNIO, on the communication manager
    /// tied to the network core.
    /// </summary>
    public class ProfiEnergyScannerManager : IProfiEnergyScannerManager
    {
        public ProfiEnergyScannerManager(IPeBasicCommunicationManager communicationManager)
        {
            CommunicationManager = communicationManager ?? throw new ArgumentNullException(nameof(communicationManager));
        }

        public IPeBasicCommunicationManager CommunicationManager { get; }
    }
}
