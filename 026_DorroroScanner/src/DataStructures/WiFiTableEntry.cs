/*
 * Holds one device's Wi-Fi ports and SSIDs. Both lists are made empty here and their references
 * never change, so WiFiTable's callers fill them in place.
 */
using System.Collections.Generic;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.DataStructures
{
  public class WiFiTableEntry : DataTableEntry
  {
    public WiFiTableEntry(IScannerDevice device)
    {
      Device = device;
      Ports = new List<IScannerPort>();
      Ssids = new List<string>();
    }

    public IScannerDevice Device { get; private set; }
    public List<IScannerPort> Ports { get; private set; }
    public List<string> Ssids { get; private set; }
  }
}
