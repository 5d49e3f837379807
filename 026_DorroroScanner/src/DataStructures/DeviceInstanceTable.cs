/*
 * Maps each scanner device to its stored instance id bytes. Lookups compare devices with ==, which
 * for an interface type means the same object, not an equal one.
 */
using System.Linq;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.DataStructures
{
  public class DeviceInstanceTable : DataTable<DeviceInstanceTableEntry>
  {
    public bool TryGetEntry(IScannerDevice device, out DeviceInstanceTableEntry entry)
    {
      DeviceInstanceTableEntry currentEntry;
      lock (CollectionLock)
      {
        currentEntry = Entries.ToList().FirstOrDefault(p => p.Device == device);
      }
      entry = currentEntry;
      return currentEntry != null;
    }
  }
}
