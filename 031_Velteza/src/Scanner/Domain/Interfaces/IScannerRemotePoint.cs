namespace Velteza.Scanner.Domain.Interfaces
{
    /// <summary>
    /// A neighbour seen on a port: its MAC, station name and port.
    /// </summary>
    public interface IScannerRemotePoint
    {
        string RemoteMAC { get; set; }

        string RemoteNameOfStation { get; set; }

        string RemotePortID { get; set; }

        int RemChassisIdSubtype { get; set; }
    }
}
