/*
 * Holds one diff-block report for a device slot and subslot, with its values exposed through
 * read-only properties.
 */
using Dorroro.Domain;

namespace Dorroro.IoCheckerWrapper
{
    public struct DiffBlockInfo
    {
        internal int deviceNumber;
        internal int slotNumber;
        internal int subslotNumber;
        internal int parametrizationFault;
        internal int locked;
        internal int diagnosis;

        /// <summary>
        /// Only code inside this assembly can set the internal fields, so outside callers can only
        /// read them.
        /// </summary>
        public int DeviceNumber => deviceNumber;
        public int SlotNumber => slotNumber;
        public int SubslotNumber => subslotNumber;
        public int ParametrizationFault => parametrizationFault;
        public int Locked => locked;
        public int Diagnosis => diagnosis;
    }
}
