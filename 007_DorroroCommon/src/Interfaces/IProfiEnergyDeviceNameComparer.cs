namespace Dorroro.Common.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// Orders device names for the PROFIenergy export the way the device list sorts them.
    /// </summary>
    public interface IProfiEnergyDeviceNameComparer : IComparer<string>
    {
    }
}
