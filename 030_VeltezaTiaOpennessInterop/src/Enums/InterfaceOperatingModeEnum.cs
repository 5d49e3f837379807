using System;

namespace Velteza.Tia.Openness.Interop.Enums
{
    /// <summary>
    /// None is 1, not 0, so it is a real flag that can combine with the others; a value of 0 has no
    /// name here.
    /// </summary>
    [Flags]
    public enum InterfaceOperatingModeEnum
    {
        None = 1,
        IoDevice = 1 << 1,
        IoController = 1 << 2,

        /// <summary>
        /// The name the topology import uses for IoDevice.
        /// </summary>
        D_Device = IoDevice,

        /// <summary>
        /// The name the topology import uses for IoController.
        /// </summary>
        C_Controller = IoController
    }
}
