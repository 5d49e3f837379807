namespace Velteza.Scanner.ProfiEnergy.CommunicationManagers
{
    using Velteza.Scanner.ProfiEnergy.Interfaces;

    /// <summary>
    /// Carries PROFIenergy requests over the OMS online services.
    /// </summary>
    public class PeOmsCommunicationManager : IPeOmsCommunicationManager
    {
    }
}
