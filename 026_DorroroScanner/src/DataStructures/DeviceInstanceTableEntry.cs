/*
 * Pairs a scanner device with an instance id split into a high byte and a low byte, as stored and
 * searched by DeviceInstanceTable.
 */
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.DataStructures
{
  public class DeviceInstanceTableEntry : DataTableEntry
  {
    public DeviceInstanceTableEntry(IScannerDevice device, byte instanceIdHigh, byte instanceIdLow)
    {
      Device = device;
      InstanceIdHigh = instanceIdHigh;
      InstanceIdLow = instanceIdLow;
    }

    public IScannerDevice Device { get; set; }
    public byte InstanceIdHigh { get; set; }
    public byte InstanceIdLow { get; set; }
  }
}
