/*
 * Stores one row linking a device and its IfDescIndex to a description or an IfIndex. Each
 * constructor sets only one of the two, leaving the other null or 0 until the table fills it in
 * later through the setters.
 */
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.DataStructures
{
    public class SnmpIfDescTableEntry : DataTableEntry
    {
        public SnmpIfDescTableEntry(IScannerDevice device, int ifDescIndex, string ifDesc)
        {
            Device = device;
            IfDescIndex = ifDescIndex;
            IfDesc = ifDesc;
        }

        public SnmpIfDescTableEntry(IScannerDevice device, int ifDescIndex, int ifIndex)
        {
            Device = device;
            IfDescIndex = ifDescIndex;
            IfIndex = ifIndex;
        }
        public IScannerDevice Device { get; set; }
        public int IfDescIndex { get; set; }
        public string IfDesc { get; set; }
        public int IfIndex { get; set; }
    }
}
