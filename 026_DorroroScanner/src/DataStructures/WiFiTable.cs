/*
 * Keeps per-device Wi-Fi data, a port list and an SSID list, in one entry that is created empty
 * the first time either list is asked for. Callers fill the returned lists in place. The port
 * searches work on any list passed in and return the first port matching a remote MAC or chassis
 * id, or null.
 */
using System.Collections.Generic;
using System.Linq;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.DataStructures
{
  public class WiFiTable : DataTable<WiFiTableEntry>
  {
    private const int MaxPortIndex = 128;
    private readonly Dictionary<IScannerDevice, List<IScannerPort>> pdRealDataDict;


    public WiFiTable(Dictionary<IScannerDevice, List<IScannerPort>> pdRealDataDict)
    {
      this.pdRealDataDict = pdRealDataDict;
    }

    public bool TryGetValue(IScannerDevice device, out WiFiTableEntry portTableEntry)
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
        // The nested TryGetValue re-enters the lock this thread already holds, which C# allows.
        if (TryGetValue(device, out var entry))
        {
          ports = entry.Ports;
        }
      }
      return ports != null;
    }

    public List<string> GetSsidListByDevice(IScannerDevice device)
    {
      // GetSsidListByDevice and GetPortListByDevice share this lazy creation, so calling one also
      // gives the device an empty list for the other.
      if (!TryGetValue(device, out var entry))
      {
        entry = new WiFiTableEntry(device);
        Add(entry);
      }

      return entry.Ssids;
    }

    public List<IScannerPort> GetPortListByDevice(IScannerDevice device)
    {
      if (!TryGetValue(device, out var entry))
      {
        entry = new WiFiTableEntry(device);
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
  }
}
