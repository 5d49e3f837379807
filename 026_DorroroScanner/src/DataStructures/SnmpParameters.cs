/*
 * Bundles the target IP address, the OID to request, the SNMP operation and the callback to use,
 * all fixed at construction by private setters.
 */
using Velteza.Scanner.Domain;

namespace Dorroro.Scanner.DataStructures
{
  public class SnmpParameters
  {
    public SnmpParameters(string ipAddress, string oidRequest, SnmpCallback callback, SnmpOperation operation)
    {
      IpAddress = ipAddress;
      OidRequest = oidRequest;
      Callback = callback;
      Operation = operation;
    }

    public string IpAddress { get; private set; }

    public string OidRequest { get; private set; }

    public SnmpCallback Callback { get; private set; }

    public SnmpOperation Operation { get; private set; }
  }
}
