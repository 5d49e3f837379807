/*
 * Refreshes one device from GSDML: derives vendor and device IDs, strips spaces from the order
 * number and records whether the manager knows the device. Unless the device ID is a key of
 * ExtraTreatment.IoCheckControllersGsdmlDeviceIds, it then sets the device image, rebuilds
 * submodules for one special device and updates each module through
 * UpdateBasicModuleInfoFromGsdml. The image comes from GSDML when the device is found, otherwise
 * from the manager's image store. IsGSDMLUpdated is set at the end either way.
 */
namespace Dorroro.Domain.TopologyUtils
{
    using System;
    using System.Linq;

    using Dorroro.Gsdml;
    using Dorroro.Gsdml.Extensions;
    using Dorroro.Gsdml.Interfaces;
    using Dorroro.Utilities;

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
        /// Updates the device from GSDML.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="gsdmlManager">The GSDML manager.</param>
        /// <param name="orderNumber">The order number.</param>
        public static void UpdateDeviceFromGsdml(this IDevice device, IGsdmlManager gsdmlManager, string orderNumber = null)
        {
            // get IDs
            var vendorId = device.ManufacturerIDString;
            // Devices listed in the extra-treatment table are looked up under a substituted ID.
            var deviceId = GetDeviceID(device);

            // get order numbers
            if (orderNumber == null)
            {
                // Without a passed order number the IM record's order ID is used; spaces are
                // stripped either way, so "AB 12" becomes "AB12".
                orderNumber = device.IMRecord.OrderID.Replace(" ", string.Empty);
            }

            orderNumber = orderNumber.Replace(" ", string.Empty);

            // try get device from GSDMLManager
            var gsdmlDevice = gsdmlManager.GetDevice(vendorId, deviceId);
            device.IsGSDMLAvailable = gsdmlDevice != null;

            // Devices in the table still get IsGSDMLAvailable and IsGSDMLUpdated but no image or
            // module updates.
            if (!ExtraTreatment.IoCheckControllersGsdmlDeviceIds.Keys.Contains(device.DeviceID))
            {
                // get device image
                if (gsdmlDevice != null)
                {
                    device.GetImageFromGsdml(gsdmlManager, gsdmlDevice, vendorId, deviceId, orderNumber);
                }
                else
                {
                    device.GetImageFromLocalDatabase(gsdmlManager, vendorId, deviceId, orderNumber);
                }

                // Reconstruction is tried only when at least one module has no submodules.
                if (device.Modules.Any(p => !p.Submodules.Any()))
                {
                    ReconstructFromGsdml(device, gsdmlManager);
                }

                // update module from GSDML
                foreach (var module in device.Modules.ToList())
                {
                    // The DAP order number is read again for each module, and the returned GSDML
                    // module is discarded.
                    module.UpdateBasicModuleInfoFromGsdml(vendorId, deviceId, gsdmlManager, GetDapOrderNumber(device));
                }
            }

            device.IsGSDMLUpdated = true;
        }

        /// <summary>
        /// Returns DeviceIDString unless DeviceID is a key of the table, in which case the mapped
        /// value is formatted with ConvertToHex4(true).
        /// </summary>
        public static string GetDeviceID(this IDevice device)
        {
            var deviceId = device.DeviceIDString;
            if (ExtraTreatment.IoCheckControllersGsdmlDeviceIds.Keys.Contains(device.DeviceID))
            {
                deviceId = ExtraTreatment.IoCheckControllersGsdmlDeviceIds[device.DeviceID].ConvertToHex4(true);
            }

            return deviceId;
        }

        private static void ReconstructFromGsdml(IDevice device, IGsdmlManager gsdmlManager)
        {
            // Only device ID 774 with exactly two modules and this exact IM order ID is rebuilt;
            // any other device is left untouched.
            if (device.DeviceID == 774 && device.Modules.Count == 2 && device.ImRecord.OrderID == "6ES7 148-6JD00-0AB0")
            {
                var modules = gsdmlManager.GetModules(device.ManufacturerIDString, device.GetDeviceID(), device.ImRecord.OrderID);

                if (modules.Any())
                {
                    // A revision of four or more characters gives characters 1 to 3, e.g. "V2.1"
                    // gives "2.1"; a shorter revision is used whole.
                    var version = device.ImRecord.SoftwareRevision.Length >= 4 ? device.ImRecord.SoftwareRevision.Substring(1, 3) : device.ImRecord.SoftwareRevision;
                    var parentModuleItem = modules.FirstOrDefault(p => !string.IsNullOrEmpty(p.ModuleImage) && p.NameId.Contains(version));
                    var childModuleItem = modules.FirstOrDefault(p => p.Subslots.Any() && p.VirtualSubmoduleItems.Any() && p.VirtualSubmoduleItems.First().Id.Contains(version));
                    // Both module items must match the version, or nothing is changed.
                    if (parentModuleItem == null || childModuleItem == null)
                    {
                        return;
                    }

                    var parentModule = device.Modules[0];
                    var childModule = device.Modules[1];

                    parentModule.ModuleIdentNumber = parentModuleItem.ModuleIdentNumber;
                    childModule.ModuleIdentNumber = childModuleItem.ModuleIdentNumber;

                    // The parent gets four fixed submodules; the child gets a virtual submodule at
                    // subslot 1, then one per GSDML subslot using the ident of the first child
                    // submodule whose Id contains "32".
                    parentModule.Submodules.Add(new Submodule { SubslotNumber = 1, SubmoduleIdentNumber = 0x00000001 });
                    parentModule.Submodules.Add(new Submodule { SubslotNumber = 0x8000, SubmoduleIdentNumber = 0x00008002 });
                    parentModule.Submodules.Add(new Submodule { SubslotNumber = 0x8001, SubmoduleIdentNumber = 0x0000C000 });
                    parentModule.Submodules.Add(new Submodule { SubslotNumber = 0x8002, SubmoduleIdentNumber = 0x0000C000 });

                    var virtualSubmodule = new Submodule { SubslotNumber = 1, SubmoduleIdentNumber = childModuleItem.VirtualSubmoduleItems.FirstOrDefault().SubmoduleIdentNumber.ParseHexToIntNumber() };
                    childModule.Submodules.Add(virtualSubmodule);

                    var subslot32Submodule = childModuleItem.Submodules.FirstOrDefault(p => p.Id.Contains("32"));
                    foreach (var subslot in childModuleItem.Subslots)
                    {
                        var subSubmodule = new Submodule { SubslotNumber = subslot.SubslotNumber, SubmoduleIdentNumber = subslot32Submodule.SubmoduleIdentNumber.ParseHexToIntNumber() };
                        childModule.Submodules.Add(subSubmodule);
                    }
                }
            }
        }

        /// <summary>
        /// Treats the first module as the DAP. With a first submodule, the matching GSDML module's
        /// image is used if non-empty and the image is otherwise left as it was; with no modules or
        /// no submodules the GSDML device image is used.
        /// </summary>
        private static void GetImageFromGsdml(this IDevice device, IGsdmlManager gsdmlManager, IGsdmlDevice gsdmlDevice, string vendorId, string deviceId, string orderNumber)
        {
            // DAP has to be first module always. If module is gsdml, device is gsdml.
            var firstModule = device.Modules.FirstOrDefault();
            if (firstModule != null)
            {
                var firstSubmodule = firstModule.Submodules.FirstOrDefault();
                if (firstSubmodule != null)
                {
                    // flip bytes
                    var moduleIdentNumber = firstModule.ModuleIdentNumber.ParseModuleIdentNumber();

                    var module = gsdmlManager.GetModule(vendorId, deviceId, moduleIdentNumber, firstSubmodule.SubmoduleIdentNumber, orderNumber, string.Empty, device.GetDapOrderNumber());

                    if (module != null && !string.IsNullOrEmpty(module.ModuleImage))
                    {
                        device.DeviceImage = module.ModuleImage;
                        return;
                    }
                }
                else
                {
                    device.DeviceImage = gsdmlDevice.DeviceImage;
                    return;
                }
            }
            else
            {
                device.DeviceImage = gsdmlDevice.DeviceImage;
            }
        }

        private static string GetDapOrderNumber(this IDevice device)
        {
            // For device ID 0x312 the DAP is looked for at module index 1, otherwise at 0. If no
            // module has that index the first module is used, and a device without modules yields
            // an empty string.
            var dapIndex = device.DeviceID == 0x00000312 ? 1 : 0;
            var firstModule = device.Modules.FirstOrDefault(p => p.ModuleIndex == dapIndex) ?? device.Modules.FirstOrDefault();
            return firstModule != null ? firstModule.ImData.OrderID : string.Empty;
        }

        /// <summary>
        /// Prefers the stored image. If none is stored but the device has one, it is added and read
        /// back so the device holds the stored form; with neither, the image is unchanged.
        /// </summary>
        private static void GetImageFromLocalDatabase(this IDevice device, IGsdmlManager gsdmlManager, string vendorId, string deviceId, string orderNumber)
        {
            var image = gsdmlManager.GetImage(vendorId, deviceId, orderNumber);

            if (string.IsNullOrEmpty(image))
            {
                if (!string.IsNullOrEmpty(device.DeviceImage))
                {
                    // add image to database
                    gsdmlManager.AddImage(vendorId, deviceId, orderNumber, device.DeviceImage);
                    device.DeviceImage = gsdmlManager.GetImage(vendorId, deviceId, orderNumber);
                }
            }
            else
            {
                device.DeviceImage = image;
            }
        }
    }
}
