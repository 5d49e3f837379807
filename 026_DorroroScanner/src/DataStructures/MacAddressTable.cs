/*
 * Records, for each scanner device, the MAC address seen on each interface index. It answers which
 * device owns a MAC, which MAC sits on an interface, and which devices share exactly the same MAC
 * set. Add creates a device's entry on first use and afterwards overwrites per index. The merge
 * form of Add gives a second device the same address dictionary as an existing one.
 */
using System.Collections.Generic;
using System.Linq;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.DataStructures
{
  public class MacAddressTable : DataTable<MacAddressTableEntry>
  {
    public bool TryGetMatches(IScannerDevice device, out List<IScannerDevice> entries)
    {
      var entriesList = new List<IScannerDevice>();
      lock (CollectionLock)
      {
        var currentEntry = Entries.FirstOrDefault(p => p.Device.Equals(device));
        if (currentEntry != null)
        {
          // Values are compared position by position in dictionary enumeration order, and the
          // device itself always qualifies. For example, two devices whose interfaces 1 and 2
          // enumerate to the same two MACs in the same order are both returned.
          entriesList = Entries.ToList().Where(p => 
            CompareLists(p.MacAddresses.Values.ToList(), currentEntry.MacAddresses.Values.ToList())).Select(p => p.Device).ToList();

        }
      }
      entries = entriesList;
      return entries.Any();
    }

    public bool TryGetValue(IScannerDevice device, int ifIndex, out string macAddress)
    {
      var currentAddress = string.Empty;
      lock (CollectionLock)
      {
        var currentEntry = Entries.ToList().FirstOrDefault(p => p.Device.Equals(device));
        // With no entry or no such index, currentAddress ends up empty or null, and both give
        // false.
        currentEntry?.MacAddresses.TryGetValue(ifIndex, out currentAddress);
      }
      macAddress = currentAddress;
      return !string.IsNullOrEmpty(currentAddress);
    }

    public bool TryGetValue(string macAddress, out IScannerDevice device)
    {
      device = null;
      lock (CollectionLock)
      {
        var currentEntry = Entries.ToList().FirstOrDefault(p => p.MacAddresses.Any(s => s.Value.Equals(macAddress)));
        if (currentEntry != null)
        {
          device = currentEntry.Device;
          return device != null;
        }
      }
      return false;
    }

    public void Add(IScannerDevice device, int ifIndex, string macAddress)
    {
      lock (CollectionLock)
      {
        var existingEntry = Entries.FirstOrDefault(p => p.Device == device);
        if (existingEntry == null)
        {
          existingEntry = new MacAddressTableEntry(device);
          Add(existingEntry);
        }
        existingEntry.MacAddresses[ifIndex] = macAddress;
      }
    }

    public void Add(IScannerDevice mergedDevice, IScannerDevice originalDevice)
    {
      lock (CollectionLock)
      {
        var existingEntry = Entries.FirstOrDefault(p => p.Device == originalDevice);
        if (existingEntry != null)
        {
          // The new entry reuses the original's dictionary, so later Adds for either device change
          // the addresses of both. If the original device has no entry, nothing is added.
          existingEntry = new MacAddressTableEntry(mergedDevice, existingEntry.MacAddresses);
          Add(existingEntry);
        }
      }
    }

    private bool CompareLists(IList<string> list1, IList<string> list2)
    {
      if (list1.Count != list2.Count)
      {
        return false;
      }

      for (var i = 0; i < list1.Count; i++)
      {
        if (list1[i] != list2[i])
        {
          return false;
        }
      }
      return true;
    }
  }
}
