namespace Velteza.Scanner.Domain.Interfaces
{
    using System;
    using System.Linq;
    using System.Net;


    /// <summary>
    /// Questions the scanner asks about devices, interfaces and roles.
    /// </summary>
    public static class ScannerDomainExtensions
    {
        /// <summary>
        /// A device or interface can be talked to over IP when it has a usable address that no
        /// other one claims.
        /// </summary>
        public static bool IsCommunicationPossible(this IScannerPnInterfaceBase device)
        {
            IPAddress address;
            if (device == null || string.IsNullOrEmpty(device.IpAddress) || !IPAddress.TryParse(device.IpAddress, out address))
            {
                return false;
            }

            return !address.Equals(IPAddress.Any) && !device.InterfaceState.HasFlag(ScannerInterfaceState.HasIpConflict);
        }

        /// <summary>
        /// A PC station with the engineering software answers neither EPM nor SNMP as a device does.
        /// </summary>
        public static bool IsStep7Pc(this IScannerDevice device)
        {
            return device?.DeviceType != null && device.DeviceType.IndexOf("SIMATIC-PC", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// An interface is connected when one of its ports sees a neighbour.
        /// </summary>
        public static bool IsConnected(this IScannerPnInterfaceBase pnInterface)
        {
            return pnInterface.ScannerPorts.Any(p => p.ScannerRemotePoints.Any());
        }

        /// <summary>
        /// Controllers and central units are treated alike.
        /// </summary>
        public static bool IsHandledLikeController(this ScannerInterfaceRole role)
        {
            return role != ScannerInterfaceRole.Device;
        }

        /// <summary>
        /// The role holds the IO-controller bit of the DCP device role.
        /// </summary>
        public static bool CanBeController(this ScannerInterfaceRole role)
        {
            return ((int)role & (int)ScannerInterfaceRole.Controller) != 0;
        }
    }
}
