namespace Velteza.Scanner.ProfiEnergy.CommunicationManagers
{
    using System;
    using Velteza.Scanner.Common.Interfaces;
    using Velteza.Scanner.ProfiEnergy.Interfaces;

    /// <summary>
    /// Carries PROFIenergy requests over the given network core.
    /// </summary>
    public class PeBasicCommunicationManager : IPeBasicCommunicationManager
    {
        public PeBasicCommunicationManager(IScannerNetworkCoreManager networkCoreManager)
        {
            NetworkCoreManager = networkCoreManager ?? throw new ArgumentNullException(nameof(networkCoreManager));
        }

        public IScannerNetworkCoreManager NetworkCoreManager { get; }
    }
}
