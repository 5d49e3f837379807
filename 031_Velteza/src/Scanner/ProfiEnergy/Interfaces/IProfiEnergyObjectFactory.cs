namespace Velteza.Scanner.ProfiEnergy.Interfaces
{
    /// <summary>
    /// Makes the scanner's PROFIenergy objects.
    /// </summary>
    public interface IProfiEnergyObjectFactory
    {
    }
}
