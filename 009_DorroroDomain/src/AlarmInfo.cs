using System.Runtime.InteropServices;

namespace Dorroro.Domain
{
    /// <summary>
    /// An alarm that the IO-tested device sent (sequential layout the native side fills).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct AlarmInfo
    {
        public int AlarmType;
        public int AlarmPriority;
        public int SlotNumber;
        public int SubslotNumber;
        public int ModuleIdentNumber;
        public int SubmoduleIdentNumber;
    }
}
