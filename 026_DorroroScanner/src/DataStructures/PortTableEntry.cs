/*
 * Pairs a device with its port list. The list is made empty at construction and its reference
 * never changes, so callers fill it in place.
 */
using System.Collections.Generic;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.DataStructures
{
  public class PortTableEntry : DataTableEntry
  {
    public PortTableEntry(IScannerDevice device)
    {
      Device = device;
      Ports = new List<IScannerPort>();
    }

    public IScannerDevice Device { get; private set; }
    public List<IScannerPort> Ports { get; private set; }
  }
}
