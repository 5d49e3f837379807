namespace Velteza.Scanner.ProfiEnergy.Factories
{
    using Velteza.Scanner.ProfiEnergy.Interfaces;

    /// <summary>
    /// Makes the scanner's PROFIenergy objects.
    /// </summary>
    public class ProfiEnergyObjectFactory : IProfiEnergyObjectFactory
    {
    }
}
