/*
 * Holds one device's MAC addresses keyed by interface index.
 */
using System.Collections.Generic;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.DataStructures
{
  public class MacAddressTableEntry : DataTableEntry
  {
    public MacAddressTableEntry(IScannerDevice device)
    {
      MacAddresses = new Dictionary<int, string>();
      Device = device;
    }

    public MacAddressTableEntry(IScannerDevice device, Dictionary<int, string> macAddresses) : this(device)
    {
      // The chained constructor first makes an empty dictionary; this replaces it with the
      // caller's own instance, not a copy.
      MacAddresses = macAddresses;
    }

    public IScannerDevice Device { get; private set; }

    public Dictionary<int, string> MacAddresses { get; private set; }
  }
}
