/*
 * Keeps the port list of each scanner device and resolves single ports by remote MAC, chassis id,
 * global index or SNMP interface description. A device's list is created empty on first request,
 * and callers fill it through the returned reference. For global-index lookups, pdRealDataDict
 * replaces the table's list whenever it has the device. snmpIfDescTable turns an interface index
 * into a description that is matched against PortDesc.
 */
using System.Collections.Generic;
using System.Linq;
using Dorroro.Scanner.Infrastructure;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.DataStructures
{
  public class PortTable : DataTable<PortTableEntry>
  {
    /// <summary>
    /// Interface indices at or above this value get no description lookup, so GetPortByDescription
    /// returns null for them.
    /// </summary>
    private const int MaxPortIndex = 128;
    private readonly Dictionary<IScannerDevice, List<IScannerPort>> pdRealDataDict;
    private readonly SnmpIfDescTable snmpIfDescTable;


    public PortTable(Dictionary<IScannerDevice, List<IScannerPort>> pdRealDataDict, SnmpIfDescTable snmpIfDescTable)
    {
      this.pdRealDataDict = pdRealDataDict;
      this.snmpIfDescTable = snmpIfDescTable;
    }

    public bool TryGetValue(IScannerDevice device, out PortTableEntry portTableEntry)
    {
      lock (CollectionLock)
      {
        portTableEntry = Entries.FirstOrDefault(p => p.Device == device);
      }
      return portTableEntry != null;
    }

    public bool TryGetPortList(IScannerDevice device, out List<IScannerPort> ports)
    {
      ports = new List<IScannerPort>();
      lock (CollectionLock)
      {
        // TryGetValue takes the same lock again; C# locks are reentrant for the owning thread, so
        // this does not block.
        if (TryGetValue(device, out var entry))
        {
          ports = entry.Ports;
        }
      }
      return ports != null;
    }

    public List<IScannerPort> GetPortListByDevice(IScannerDevice device)
    {
      if (!TryGetValue(device, out var entry))
      {
        entry = new PortTableEntry(device);
        Add(entry);
      }

      return entry.Ports;
    }

    public IScannerPort GetPortByRemoteMac(List<IScannerPort> portList, string remoteMac)
    {
      return portList.FirstOrDefault(p => p.ScannerRemotePoints.Any(s => s.RemoteMAC == remoteMac));
    }

    public IScannerPort GetPortByMac(List<IScannerPort> portList, string mac)
    {
      return portList.FirstOrDefault(p => p.ChassisId == mac);
    }

    public IScannerPort GetPortByGlobalIndex(List<IScannerPort> portList, int portGlobalIndex)
    {
      return portList.FirstOrDefault(p => p.PortGlobalIndex == portGlobalIndex);
    }

    public IScannerPort GetPort(IScannerDevice device, Lextm.SharpSnmpLib.Variable variable, int indexType)
    {
      var portGlobalIndex = variable.GetOidIndex(indexType);
      return GetPort(device, portGlobalIndex);
    }

    public IScannerPort GetPortCompareDescription(IScannerDevice device, Lextm.SharpSnmpLib.Variable variable, int indexType)
    {
      var portIfDescIndex = variable.GetOidIndex(indexType);
      return GetPortByDescription(device, portIfDescIndex);
    }

    public IScannerPort GetPort(IScannerDevice device, int portGlobalIndex)
    {
      // The table list is fetched first, which creates an empty entry for an unknown device even
      // when the list from pdRealDataDict is used instead.
      var portList = GetPortListByDevice(device);
      if (pdRealDataDict.TryGetValue(device, out var realPortList))
      {
        portList = realPortList;
      }
      return GetPortByGlobalIndex(portList, portGlobalIndex);
    }

    public IScannerPort GetPortByDescription(IScannerDevice device, int portIfDescIndex)
    {
      var portList = GetPortListByDevice(device);
      IScannerPort currentPort = null;
      if (portIfDescIndex < MaxPortIndex)
      {
        // For example, index 5 is looked up in snmpIfDescTable for this device. If it maps to a
        // description, the first port whose PortDesc equals that description is returned;
        // otherwise the result is null.
        if (snmpIfDescTable.TryGetIfDescription(device, portIfDescIndex, out var ifDescription))
        {
          currentPort = portList.FirstOrDefault(p => p.PortDesc == ifDescription);
        }
      }
      return currentPort;
    }
  }
}
