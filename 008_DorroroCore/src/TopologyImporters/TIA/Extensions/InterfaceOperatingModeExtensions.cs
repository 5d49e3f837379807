/*
 * Maps a TIA interface operating-mode flags value to a Dorroro device role.
 */
using Dorroro.Domain;
using Velteza.Tia.Openness.Interop.Enums;

namespace Dorroro.Core.TopologyImporters.TIA.Extensions
{
    internal static class InterfaceOperatingModeExtensions
    {
        public static DeviceRole ConvertToDeviceRole(this InterfaceOperatingModeEnum mode)
        {
            // The Device flag is tested first, so a mode with both Device and Controller flags set
            // gives Device.
            if (mode.HasFlag(InterfaceOperatingModeEnum.D_Device))
            {
                return DeviceRole.Device;
            }

            if (mode.HasFlag(InterfaceOperatingModeEnum.C_Controller))
            {
                return DeviceRole.Controller;
            }

            return DeviceRole.Unspecified;
        }
    }
}
