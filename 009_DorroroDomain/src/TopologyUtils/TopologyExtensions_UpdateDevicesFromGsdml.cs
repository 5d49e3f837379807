namespace Dorroro.Domain.TopologyUtils
{
    using System.Linq;

    using Dorroro.Gsdml;
    using Dorroro.Gsdml.Interfaces;
    using Dorroro.Utilities;
    using Dorroro.Utilities.Exceptions;

    using Velteza.Common.Extensions;
    using Velteza.Scanner.Domain.Utils;

    using SubmoduleSelection.Domain;
    using SubmoduleSelection.Factory;

    /// <summary>
    ///  Extensions for <see cref="Topology"/>.
    /// </summary>
    public static partial class TopologyExtensions
    {
        /// <summary>
        /// Updates the devices from GSDML.
        /// </summary>
        /// <param name="topology">The topology.</param>
        /// <param name="gsdmlManager">The GSDML manager.</param>
        public static void UpdateDevicesFromGsdml(this Topology topology, IGsdmlManager gsdmlManager)
        {
            // The second OrderBy becomes the primary key and LINQ sorting is stable, so devices
            // are grouped by manufacturer and ordered by device ID within each manufacturer.
            var orderedDevices = topology.DeviceCollection.OrderBy(p => p.DeviceID).OrderBy(p => p.ManufacturerID).ToList();
            var lastDeviceIdInt = 0;
            var lastVendorIdInt = 0;
            foreach (var device in orderedDevices)
            {
                if (device.DeviceID != lastDeviceIdInt || device.ManufacturerID != lastVendorIdInt)
                {
                    var vendorId = device.ManufacturerIDString;
                    // The parser is disposed using the vendor ID string for both arguments, so
                    // this releases per-vendor parser state before the device is updated.
                    gsdmlManager.DisposeParser(vendorId, vendorId);
                }

                device.UpdateDeviceFromGsdml(gsdmlManager);
            }
        }
    }
}
