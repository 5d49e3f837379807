namespace Dorroro.Domain.Utils
{
    using System.Linq;

    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// The API, slot and subslot that record reads of a device or module address.
    /// </summary>
    public static class RecordAddressExtensions
    {
        /// <summary>
        /// The slot of the device's access point: the one its I&amp;M record configuration names,
        /// else 1 for device 0x0312 (its DAP sits in slot 1) and 0 for any other.
        /// </summary>
        public static ushort GetSlotIndex(this IPnInterfaceBase device)
        {
            var configuration = (device as IScannerDevice)?.ScannerImRecordConfiguration;
            return configuration != null ? configuration.SlotNumber : (ushort)(device.DeviceID == 0x0312 ? 1 : 0);
        }

        /// <summary>
        /// The subslot of the device's access point: the one its I&amp;M record configuration
        /// names, else 1.
        /// </summary>
        public static ushort GetSubslotIndex(this IPnInterfaceBase device)
        {
            var configuration = (device as IScannerDevice)?.ScannerImRecordConfiguration;
            return configuration != null ? configuration.SubslotNumber : (ushort)1;
        }

        public static uint GetApi(this IModule module)
        {
            return module.Api;
        }

        public static ushort GetSlotIndex(this IModule module)
        {
            return (ushort)module.ModuleIndex;
        }

        /// <summary>
        /// The subslot of the module's first submodule, else 1.
        /// </summary>
        public static ushort GetSubslotIndex(this IModule module)
        {
            var submodule = module.Submodules?.FirstOrDefault();
            return submodule != null ? (ushort)submodule.SubslotNumber : (ushort)1;
        }
    }
}
