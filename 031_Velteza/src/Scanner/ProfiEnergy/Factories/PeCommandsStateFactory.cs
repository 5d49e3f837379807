namespace Velteza.Scanner.ProfiEnergy.Factories
{
    using Velteza.Scanner.ProfiEnergy.Interfaces;

    /// <summary>
    /// Makes the states of the scanner's PROFIenergy commands.
    /// </summary>
    public class PeCommandsStateFactory : IPeCommandsStateFactory
    {
    }
}
