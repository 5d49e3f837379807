/*
 * Tracks DCP request packets so a reply can be tied back to its request. A request can be found by
 * transaction id, by the device it was sent to, or by the callback registered with it. Each lookup
 * runs under the shared table lock on a copied list and returns the first match, or null.
 */
using System.Linq;
using PcapDotNet.Packets;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.DataStructures
{
  public class DcpRequestTable : DataTable<DcpRequestTableEntry>
  {
    public bool TryGetDcpEntry(uint xid, out DcpRequestTableEntry entry)
    {
      lock (CollectionLock)
      {
        // A request carries either a Get/Set block or an Identify block; the null-conditional
        // makes a missing block compare unequal, so each entry is matched on whichever block it
        // has.
        entry = Entries.ToList().FirstOrDefault(p => p.Request.Ethernet.Pn.DcpGetSet?.Xid == xid || 
                                                     p.Request.Ethernet.Pn.DcpIdentReq?.Xid == xid);
      }
      return entry != null;
    }

    public bool TryGetEntryByDevice(IScannerDevice device, out DcpRequestTableEntry entry)
    {
      lock (CollectionLock)
      {
        entry = Entries.ToList().FirstOrDefault(p => p.Request.Ethernet.Destination.ToString() == device.ChassisId);
      }
      return entry != null;
    }

    public bool TryGetCallbackEntry(DcpCallback callback, out DcpRequestTableEntry entry)
    {
      lock (CollectionLock)
      {
        entry = Entries.ToList().FirstOrDefault(p => p.Callback == callback);
      }
      return entry != null;
    }
  }

  public class DcpRequestTableEntry : DataTableEntry
  {
    public DcpRequestTableEntry(Packet packet)
    {
      Request = packet;
      ParamType = 0;
    }

    public DcpRequestTableEntry(Packet packet, DeviceParamsTypes paramType, DcpCallback callback)
    {
      Request = packet;
      ParamType = paramType;
      Callback = callback;
    }

    public Packet Request { get; set; }

    public DeviceParamsTypes ParamType { get; set; }

    public DcpCallback Callback { get; set; }
  }
}
