/*
 * Holds a destination MAC address and IP address as strings, fixed at construction by private
 * setters.
 */
namespace Dorroro.Scanner.DataStructures
{
  public class IcmpParameters
  {
    public IcmpParameters(string destinationMac, string destinationIp)
    {
      DestinationMac = destinationMac;
      DestinationIp = destinationIp;
    }

    public string DestinationMac { get; private set; }

    public string DestinationIp { get; private set; }
  }
}
