/*
 * Stores entries that each wrap a remote point, and finds the stored entry that matches a given
 * remote point.
 */
using System.Linq;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.DataStructures
{
  public class LldpTable : DataTable<LldpTableEntry>
  {
    public bool Any()
    {
      var any = false;
      lock (CollectionLock)
      {
        // Unlike the base Any, this checks the set directly without copying it first.
        any = Entries.Any();
      }
      return any;
    }

    public bool TryGetEntryByRemotePoint(IScannerRemotePoint remotePoint, out LldpTableEntry entry)
    {
      lock (CollectionLock)
      {
        // In LLDP, chassis id subtype 4 is the MAC-address subtype, so such points are keyed by
        // port id plus remote MAC; all other subtypes are keyed by port id plus station name.
        if (remotePoint.RemChassisIdSubtype == 4)
        {
          entry = Entries.ToList().FirstOrDefault(p =>
            p.RemotePoint.RemotePortID == remotePoint.RemotePortID &&
            p.RemotePoint.RemoteMAC == remotePoint.RemoteMAC);
        }
        else
        {
          entry = Entries.ToList().FirstOrDefault(p => 
            p.RemotePoint.RemotePortID == remotePoint.RemotePortID &&
            p.RemotePoint.RemoteNameOfStation == remotePoint.RemoteNameOfStation);
        }
      }
      return entry != null;
    }
  }
}
