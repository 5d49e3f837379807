namespace Velteza.Scanner.ProfiEnergy.Interfaces
{
    /// <summary>
    /// Makes the states of the scanner's PROFIenergy commands.
    /// </summary>
    public interface IPeCommandsStateFactory
    {
    }
}
