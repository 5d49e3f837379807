namespace Velteza.Scanner.ProfiEnergy.Interfaces
{
    /// <summary>
    /// Carries PROFIenergy requests over the OMS online services.
    /// </summary>
    public interface IPeOmsCommunicationManager
    {
    }
}
