using System.Collections.Generic;

namespace Velteza.Scanner.Domain.Utils
{
    /// <summary>
    /// Devices whose reported ident numbers differ from the ones their GSDML file describes.
    /// A lookup maps the reported number to the one to search for in the file.
    /// </summary>
    public static class ExtraTreatment
    {
        /// <summary>
        /// Device ids whose channel numbers ChannelConverter remaps. No device data of this kind is held in this tree.
        /// </summary>
        public static readonly List<int> ChangeChannelNumberDevices = new List<int>();

        /// <summary>
        /// Device id of an IO-Check controller -> the device id its GSDML file is looked up under. No file of this tree holds data of this kind.
        /// </summary>
        public static readonly Dictionary<int, ushort> IoCheckControllersGsdmlDeviceIds = new Dictionary<int, ushort>();

        /// <summary>
        /// (vendor id, device id, reported module ident number) -> module ident number in the GSDML file.
        /// </summary>
        private static readonly Dictionary<(uint, uint, uint), uint> ModuleIdentNumberReplacements = new Dictionary<(uint, uint, uint), uint>();

        /// <summary>
        /// (vendor id, device id, reported module ident number, reported submodule ident number) -> submodule ident number in the GSDML file.
        /// </summary>
        private static readonly Dictionary<(uint, uint, uint, uint), uint> SubmoduleIdentNumberReplacements = new Dictionary<(uint, uint, uint, uint), uint>();

        /// <summary>
        /// Returns the module ident number to look up in the GSDML file of the device.
        /// </summary>
        public static uint ReplaceModuleIdentNumber(uint vendorId, uint deviceId, uint moduleIdentNumber)
        {
            return ModuleIdentNumberReplacements.TryGetValue((vendorId, deviceId, moduleIdentNumber), out var replacement)
                ? replacement
                : moduleIdentNumber;
        }

        /// <summary>
        /// Returns the submodule ident number to look up in the GSDML file of the device.
        /// </summary>
        public static uint ReplaceSubmoduleIdentNumber(uint vendorId, uint deviceId, uint moduleIdentNumber, uint submoduleIdentNumber)
        {
            return SubmoduleIdentNumberReplacements.TryGetValue((vendorId, deviceId, moduleIdentNumber, submoduleIdentNumber), out var replacement)
                ? replacement
                : submoduleIdentNumber;
        }
    }
}
