namespace Velteza.Scanner.Domain.Interfaces
{
    /// <summary>
    /// The configuration of a port.
    /// </summary>
    public interface IScannerPortConfiguration
    {

    }
}
