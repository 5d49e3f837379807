/*
 * Fills in the devices and modules of a scanned topology from GSDML data reached through an
 * IGsdmlManager. UpdateDevicesFromGsdml walks the devices in a fixed order and hands each one to
 * UpdateDeviceFromGsdml. For each device, that method picks an image, rebuilds missing submodules
 * for a few device IDs, and then enriches every module with names, order numbers, categories,
 * submodules and useable-module lists. Categorising and submodule selection go through two static
 * collaborators shared by every call. Most steps change the passed device and modules in place
 * rather than returning new objects.
 */
using Dorroro.Core.Gsdml.Domain;
using Dorroro.Core.Gsdml.SubmoduleSelection.Domain;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Velteza.Common;
using Velteza.Common.Extensions;
using Velteza.Gsdml.Domain;
using Velteza.Gsdml.Domain.Interfaces;
using Velteza.Scanner.Domain.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Dorroro.Domain.Gsdml;
using Dorroro.Core.Gsdml.Factory;
using Dorroro.Core.Gsdml.SubmoduleSelection.Factory;

namespace Dorroro.Core.Gsdml
{
    public static class TopologyExtensions
    {
        /// <summary>
        /// Created once when the class is first used and shared by all threads and calls;
        /// SetModuleCategory hands its final category strings to it.
        /// </summary>
        private static ICategoryClassifier categoryClassifier = new CategoryClassifierFactory().Create();

        /// <summary>
        /// Created once and shared; UpdateBasicModuleInfoFromGsdml runs it on each module before
        /// reading that module's submodules.
        /// </summary>
        private static ISubmoduleSelector submoduleSelector = new SubmoduleSelectorFactory().Create();

        /// <summary>
        /// Updates every device of the topology in turn; each device is handled independently
        /// through UpdateDeviceFromGsdml.
        /// </summary>
        public static void UpdateDevicesFromGsdml(this Topology topology, IGsdmlManager gsdmlManager)
        {
            // LINQ OrderBy is a stable sort, so the second OrderBy makes ManufacturerID the
            // primary key and keeps the DeviceID order among equal manufacturers. For example,
            // (m2,d1), (m1,d5), (m1,d3) becomes (m1,d3), (m1,d5), (m2,d1). ToList fixes that order
            // before any device is changed.
            var devices = topology.DeviceCollection.OrderBy(p => p.DeviceID).OrderBy(p => p.ManufacturerID).ToList();

            foreach (IDevice device in devices)
            {
                UpdateDeviceFromGsdml(device, gsdmlManager);
            }
        }

        /// <summary>
        /// Runs the whole update for one device: it picks an image, rebuilds missing submodules,
        /// and then processes each module. When orderNumber is null, the device's IM record order
        /// ID is used instead. IsGSDMLUpdated is set only if every step finishes without throwing.
        /// </summary>
        public static void UpdateDeviceFromGsdml(this IDevice device, IGsdmlManager gsdmlManager, string orderNumber = null)
        {
            ushort vendorId = (ushort)device.ManufacturerID;
            // The raw device ID is passed through ExtraTreatment.GetDeviceId before the GSDML
            // lookup, while the device-ID checks elsewhere use device.DeviceID directly.
            ushort deviceId = ExtraTreatment.GetDeviceId((ushort)device.DeviceID);
            
            if (orderNumber == null)
            {
                orderNumber = device.IMRecord.OrderID.Replace(" ", "");
            }

            // Spaces are removed here as well so that a caller-supplied order number matches the
            // IM-record form; for example, "AB 12-3" becomes "AB12-3".
            orderNumber = orderNumber.Replace(" ", "");

            IGsdmlDevice gsdmlDevice = gsdmlManager.GetDevice(vendorId, deviceId);
            // The availability flag is recorded before the image choice, so it reflects only the
            // device lookup and not any module lookups.
            device.IsGSDMLAvailable = gsdmlDevice != null;

            // With a GSDML device, the image comes from its first module or from the device
            // itself; without one, the local image store of the manager is used or filled.
            if (gsdmlDevice != null)
            {
                GetImageFromGsdml(device, gsdmlManager, gsdmlDevice, vendorId, deviceId, orderNumber);
            }
            else
            {
                GetImageFromLocalDatabase(device, gsdmlManager, vendorId, deviceId, orderNumber);
            }

            // Triggered as soon as a single module has no submodules; each fix-up inside checks
            // its own device ID and order ID, so other devices pass through unchanged.
            if (device.Modules.Any(p => !p.Submodules.Any()))
            {
                // Some devices do not have the submodules information in the generic
                // station description. In this case the submodules are reconstructed
                // from the GSDML information.
                ReconstructFromGsdml(device, gsdmlManager);
            }

            // The loop runs over a copy of the module list rather than the live collection.
            foreach (var module in device.Modules.ToList())
            {
                // Ident numbers are filled first, because UpdateBasicModuleInfoFromGsdml parses
                // ModuleIdentNumber for its lookups.
                LoadIdentNumbers(module, gsdmlManager);

                // Modules rejected by UpdateBasicModule keep only the ident numbers loaded above
                // and get no GSDML info or useable-module list.
                if (UpdateBasicModule(device, module))
                {
                    UpdateBasicModuleInfoFromGsdml(module, vendorId, deviceId, gsdmlManager, device.GetDapOrderNumber());

                    SetUseableModules(gsdmlManager, device, module);
                }
            }

            // This flag is not reached if an exception escapes any of the steps above; the
            // FormatException caught inside UpdateBasicModuleInfoFromGsdml does not count, because
            // it stays inside that method.
            device.IsGSDMLUpdated = true;
        }

        private static void FakeModuleFormGsdml(IModule module)
        {
            if (module.ModuleIndex == 2)
            {
                module.ModuleIdentNumber = "0x01006D00";

                module.Submodules.FirstOrDefault().SubmoduleIdentNumber = 1;
                module.OrderNumber = "6ES7 526-1BH00-0AB0";
            }

            if (module.ModuleIndex == 3)
            {
                module.ModuleIdentNumber = "0x01006A00";

                module.Submodules.FirstOrDefault().SubmoduleIdentNumber = 2;
                module.OrderNumber = "6ES7 536-1MF00-0AB0";
            }
        }

        /// <summary>
        /// Returns false only for the one module that must be skipped on devices listed in
        /// IoCheckControllersGsdmlDeviceIds. Every other device returns true for all of its
        /// modules.
        /// </summary>
        private static bool UpdateBasicModule(IDevice device, IModule module)
        {
            if (ExtraTreatment.IoCheckControllersGsdmlDeviceIds.TryGetValue((ushort)device.DeviceID, out ushort index))
            {
                // The mapped value selects which ModuleIndex is skipped: a value of 786 skips
                // index 1, and any other value skips index 0.
                int idx = index == 786 ? 1 : 0;
                return module.ModuleIndex != idx;
            }

            return true;
        }

        /// <summary>
        /// Runs only for a module that is not marked GSDML-available, has no ident number and does
        /// have an order number. It searches the GSDML modules by that order number alone, without
        /// vendor or device ID.
        /// </summary>
        private static void LoadIdentNumbers(this IModule module, IGsdmlManager gsdmlManager)
        {
            if (!module.IsGSDMLAvailable && string.IsNullOrEmpty(module.ModuleIdentNumber) && !string.IsNullOrEmpty(module.OrderNumber))
            {
                IList<IGsdmlModule> gsdmlModules = gsdmlManager.GetAllModules(module.OrderNumber);

                // The first candidate that has submodules is taken, but only if its name either
                // lacks "IO-Link" or contains both "IO-Link" and "32". For example, a name with
                // "IO-Link" and "16" but no "32" is passed over.
                IGsdmlModule gsdmlModule = gsdmlModules.FirstOrDefault(p => p.Submodules.Any() && ((p.Name.Contains("IO-Link") && p.Name.Contains("32")) || !p.Name.Contains("IO-Link")));

                if (gsdmlModule != null)
                {
                    module.ModuleIdentNumber = gsdmlModule.ModuleIdentNumber.ConvertToHex8(true);

                    if (module.Submodules.Any())
                    {
                        // Every device submodule gets the ident number of the same first GSDML
                        // submodule; they are not matched one to one.
                        foreach (var submodule in module.Submodules)
                        {
                            var gsdmlSubmoduleObj = gsdmlModule.Submodules.FirstOrDefault();
                            if (gsdmlSubmoduleObj != null)
                            {
                                submodule.SubmoduleIdentNumber = (int)gsdmlSubmoduleObj.SubmoduleIdentNumber;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The three fix-ups run in this fixed order. Each one checks its own device ID, so usually
        /// at most one of them changes anything.
        /// </summary>
        private static void ReconstructFromGsdml(IDevice device, IGsdmlManager gsdmlManager)
        {
            FixFailsafeDevice(device, gsdmlManager);
            FixIoLinkDevice(device, gsdmlManager);
            FixALModule(device, gsdmlManager);
        }

        /// <summary>
        /// For device IDs 787 and 788, every module whose ident text equals the first constant is
        /// switched to the second constant; other modules and devices are left alone.
        /// </summary>
        private static void FixALModule(IDevice device, IGsdmlManager gsdmlManager)
        {
            if (device.DeviceID == 787 || device.DeviceID == 788)
            {
                var alModules = device.Modules.Where(p => p.ModuleIdentNumber == "0x00008DC4");

                if (alModules.Any())
                {
                    foreach (var module in alModules)
                    {
                        module.ModuleIdentNumber = "0x00008DC2";
                    }
                }
            }
        }

        /// <summary>
        /// Applies only to a device with ID 774, exactly two modules and one specific IM order ID.
        /// It fills in the second module from the GSDML module that matches its current ident
        /// number.
        /// </summary>
        private static void FixFailsafeDevice(IDevice device, IGsdmlManager gsdmlManager)
        {
            if (device.DeviceID == 774 && device.Modules.Count == 2)
            {
                if (device.ImRecord.OrderID == "6ES7 146-6FF00-0AB0")
                {
                    var module1 = device.Modules[1];

                    // The second module's ident text is parsed as hex for the lookup, so it must
                    // already hold a value before this runs.
                    var gsdmlModules = gsdmlManager.GetModules((ushort)device.ManufacturerID, ExtraTreatment.GetDeviceId((ushort)device.DeviceID), module1.ModuleIdentNumber.ConvertHexToUInt());

                    if (gsdmlModules.Any())
                    {
                        string deviceSoftVersion;
                        if (device.ImRecord.SoftwareRevision.Length >= 4)
                        {
                            deviceSoftVersion = device.ImRecord.SoftwareRevision.Substring(1, 3); // To ignore V character (V2.2.2 -> 2.2.2)
                        }
                        else
                        {
                            deviceSoftVersion = device.ImRecord.SoftwareRevision;
                        }

                        // When several GSDML modules match, the last one with virtual submodule
                        // items is used.
                        var gsdmlIfModule = gsdmlModules.LastOrDefault(p => p.VirtualSubmoduleItems.Any());

                        if (gsdmlIfModule != null)
                        {
                            // The ident is written back as hex text so that later code, such as
                            // ConvertHexToUInt in UpdateBasicModuleInfoFromGsdml, can parse it
                            // again.
                            module1.ModuleIdentNumber = gsdmlIfModule.ModuleIdentNumber.ConvertToHex8(true);

                            module1.VirtualSubmoduleItems = gsdmlIfModule.VirtualSubmoduleItems.Cast<VirtualSubmoduleItems>().ToList();

                            module1.SelectedVirtualSubmoduleItem = module1.VirtualSubmoduleItems.FirstOrDefault();

                            var gsdmlSubmodule = gsdmlIfModule.Submodules.FirstOrDefault();

                            // A single submodule is added at subslot 1, using the ident of the
                            // first virtual submodule item, which the check above guarantees
                            // exists.
                            var subModule = new Submodule { SubslotNumber = 1, SubmoduleIdentNumber = (int)gsdmlIfModule.VirtualSubmoduleItems.FirstOrDefault().SubmoduleIdentNumber };

                            module1.Submodules.Add(subModule);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies only to a device with ID 774, exactly two modules and a different IM order ID
        /// than the failsafe case. Module 0 is rebuilt as the carrier module and module 1 as the
        /// IO-Link module.
        /// </summary>
        private static void FixIoLinkDevice(IDevice device, IGsdmlManager gsdmlManager)
        {
            if (device.DeviceID == 774 && device.Modules.Count == 2)
            {
                if (device.ImRecord.OrderID == "6ES7 148-6JD00-0AB0")
                {
                    // Here the GSDML modules are looked up by the IM order ID, not by module ident
                    // number.
                    var gsdmlModules = gsdmlManager.GetModules((ushort)device.ManufacturerID, ExtraTreatment.GetDeviceId((ushort)device.DeviceID), device.ImRecord.OrderID);

                    if (gsdmlModules.Any())
                    {
                        string version;
                        if (device.ImRecord.SoftwareRevision.Length >= 4)
                        {
                            version = device.ImRecord.SoftwareRevision.Substring(1, 3); // To ignore V character (V2.2.2 -> 2.2.2)
                        }
                        else
                        {
                            version = device.ImRecord.SoftwareRevision;
                        }

                        // The carrier module is the first candidate that has an image and whose
                        // NameId contains the extracted version text.
                        var backplane = gsdmlModules.FirstOrDefault(
                            p => !string.IsNullOrEmpty(p.ModuleImage)
                            && p.NameId.Contains(version));

                        // The IO-Link module must have subslots and virtual items, and the Id of
                        // its first virtual item must contain the version text.
                        var ioLinkModule = gsdmlModules.FirstOrDefault(
                            p => p.Subslots.Any()
                            && p.VirtualSubmoduleItems.Any()
                            && p.VirtualSubmoduleItems.First().Id.Contains(version));

                        if (backplane != null && ioLinkModule != null)
                        {
                            var module1 = device.Modules[0];
                            var module2 = device.Modules[1];

                            module1.ModuleIdentNumber = backplane.ModuleIdentNumber.ConvertToHex8(true);
                            module2.ModuleIdentNumber = ioLinkModule.ModuleIdentNumber.ConvertToHex8(true);

                            // Module 0 gets a fixed set of four submodules with literal subslot
                            // and ident values, not values read from the GSDML module.
                            module1.Submodules.Add(new Submodule { SubslotNumber = 1, SubmoduleIdentNumber = 1 });
                            module1.Submodules.Add(new Submodule { SubslotNumber = 32768, SubmoduleIdentNumber = 32770 });
                            module1.Submodules.Add(new Submodule { SubslotNumber = 32769, SubmoduleIdentNumber = 49152 });
                            module1.Submodules.Add(new Submodule { SubslotNumber = 32770, SubmoduleIdentNumber = 49152 });


                            var ioLinkGsdmlSubmodule = ioLinkModule.Submodules.FirstOrDefault();

                            var subModule = new Submodule { SubslotNumber = 1, SubmoduleIdentNumber = (int)ioLinkModule.VirtualSubmoduleItems.FirstOrDefault().SubmoduleIdentNumber };

                            module2.Submodules.Add(subModule);

                            // Every subslot of the IO-Link GSDML module gets a submodule whose
                            // ident comes from the GSDML submodule whose Id contains "32". That
                            // match is dereferenced without a null check, so it must exist
                            // whenever there are subslots.
                            var interfaceSubmodule = ioLinkModule.Submodules.FirstOrDefault(p => p.Id.Contains("32"));

                            foreach (var subslot in ioLinkModule.Subslots)
                            {
                                var sModule = new Submodule { SubslotNumber = (int)subslot.SubslotNumber, SubmoduleIdentNumber = (int)interfaceSubmodule.SubmoduleIdentNumber };

                                module2.Submodules.Add(sModule);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the device image from the GSDML image of the first module if it can be found,
        /// otherwise from the image of the GSDML device.
        /// </summary>
        private static void GetImageFromGsdml(IDevice device, IGsdmlManager gsdmlManager, IGsdmlDevice gsdmlDevice, ushort vendorId, ushort deviceId, string orderNumber)
        {
            var module = device.Modules.FirstOrDefault();

            if (module != null)
            {
                var submodule = module.Submodules.FirstOrDefault();

                if (submodule != null)
                {
                    uint moduleIdentNumber = module.ModuleIdentNumber.ConvertHexToUInt();

                    string dapOrderNumber = device.GetDapOrderNumber();

                    var gsdmlModule = gsdmlManager.GetModule(vendorId, deviceId, moduleIdentNumber, (uint)submodule.SubmoduleIdentNumber, orderNumber, string.Empty, dapOrderNumber);

                    // When the first module has a submodule but no GSDML module or no module image
                    // is found, the device image is left as it was and the GSDML device image is
                    // not used.
                    if (gsdmlModule != null && !string.IsNullOrEmpty(gsdmlModule.ModuleImage))
                    {
                        // Paths under the executable folder are stored relative to it. For
                        // example, if the folder is "C:\App\" and the image is "C:\App\img\a.png",
                        // the stored value is "img\a.png".
                        if (gsdmlModule.ModuleImage.StartsWith(ApplicationPaths.ExeFolderPath))
                        {
                            device.DeviceImage = gsdmlModule.ModuleImage.Substring(ApplicationPaths.ExeFolderPath.Length);
                        }
                        else
                        {
                            device.DeviceImage = gsdmlModule.ModuleImage;
                        }
                    }
                }
                else
                {
                    if (gsdmlDevice.DeviceImage.StartsWith(ApplicationPaths.ExeFolderPath))
                    {
                        device.DeviceImage = gsdmlDevice.DeviceImage.Substring(ApplicationPaths.ExeFolderPath.Length);
                    }
                    else
                    {
                        device.DeviceImage = gsdmlDevice.DeviceImage;
                    }
                }
            }
            else
            {
                if (gsdmlDevice.DeviceImage.StartsWith(ApplicationPaths.ExeFolderPath))
                {
                    device.DeviceImage = gsdmlDevice.DeviceImage.Substring(ApplicationPaths.ExeFolderPath.Length);
                }
                else
                {
                    device.DeviceImage = gsdmlDevice.DeviceImage;
                }
            }
        }

        /// <summary>
        /// Returns the order ID of the module taken as the device access point, or an empty string
        /// for devices listed in IoCheckControllersGsdmlDeviceIds.
        /// </summary>
        private static string GetDapOrderNumber(this IDevice device)
        {
            if (ExtraTreatment.IoCheckControllersGsdmlDeviceIds.TryGetValue((ushort)device.DeviceID, out ushort index))
            {
                return string.Empty;
            }
            else
            {
                // Device ID 786 keeps its access point at ModuleIndex 1; all other devices keep it
                // at index 0.
                int dapIndex = device.DeviceID == 786 ? 1 : 0;
                // If no module has the expected index, the first module is used instead; only an
                // empty module list leads to the empty result below.
                var dap = device.Modules.FirstOrDefault(p => p.ModuleIndex == dapIndex) ?? device.Modules.FirstOrDefault();

                if (dap != null)
                {
                    return dap.ImData.OrderID;
                }
                else
                {
                    // If there is no ANY module to catch DAP order number, then return empty order number
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// A stored image for the vendor, device and order number wins. Otherwise the device's own
        /// image, if any, is registered and then read back, so the device ends up with the value
        /// the manager holds. If neither exists, DeviceImage stays unchanged.
        /// </summary>
        private static void GetImageFromLocalDatabase(IDevice device, IGsdmlManager gsdmlManager, ushort vendorId, ushort deviceId, string orderNumber)
        {
            var img = gsdmlManager.GetImage(vendorId, deviceId, orderNumber);

            if (string.IsNullOrEmpty(img))
            {
                if (!string.IsNullOrEmpty(device.DeviceImage))
                {
                    gsdmlManager.AddImage(vendorId, deviceId, orderNumber, device.DeviceImage);

                    device.DeviceImage = gsdmlManager.GetImage(vendorId, deviceId, orderNumber);
                }
            }
            else
            {
                device.DeviceImage = img;
            }
        }

        /// <summary>
        /// Looks up each submodule of the module in the GSDML data and copies module-level data
        /// from the match for submodule 0. It then rebuilds submodules when the match has no
        /// virtual items. It returns the last GSDML module looked up, which is the one for index 0
        /// when the loop finishes.
        /// </summary>
        public static IGsdmlModule UpdateBasicModuleInfoFromGsdml(this IModule module, ushort vendorId, ushort deviceId, IGsdmlManager gsdmlManager, string dapOrderNumber)
        {
            IGsdmlModule gsdmlModule = null;
            // A FormatException anywhere below ends the update early, and whatever gsdmlModule
            // held at that moment is returned.
            try
            {
                uint moduleIdentNumber = module.ModuleIdentNumber.ConvertHexToUInt();

                // The selector runs before the submodule snapshot is taken, so the loop sees the
                // submodule list as the selector left it.
                submoduleSelector.Select(module);

                var submodules = module.Submodules.ToList();

                // Submodules are walked from last to first, so index 0 is handled last. Its lookup
                // decides the final gsdmlModule used after the loop and the module-level fields.
                for (int i = submodules.Count - 1; i >= 0; i--)
                {
                    var submodule = module.Submodules[i];

                    if (submodule != null)
                    {
                        var submoduleIdentNumber = submodule.SubmoduleIdentNumber;
                        // Only submodule 0 is looked up with the module's cleaned order number;
                        // the others use an empty order number.
                        string orderNumber = i == 0 ? GetOrderNumber(module) : string.Empty;
                        string id = string.Empty;

                        // A selected virtual item overrides both the Id and the order number for
                        // every submodule in the loop.
                        if (module.SelectedVirtualSubmoduleItem != null)
                        {
                            id = module.SelectedVirtualSubmoduleItem.Id;
                            orderNumber = module.SelectedVirtualSubmoduleItem.OrderNumber;
                        }

                        gsdmlModule = gsdmlManager.GetModule(vendorId, deviceId, moduleIdentNumber, (uint)submoduleIdentNumber, orderNumber, id, dapOrderNumber);

                        if (gsdmlModule != null)
                        {
                            // Module-level fields are taken only from the match for submodule 0.
                            if (i == 0)
                            {
                                string tempOrderNumber = string.IsNullOrEmpty(gsdmlModule.OrderNumber) ? string.Empty : gsdmlModule.OrderNumber;

                                module.ModuleName = gsdmlModule.Name;
                                module.ID = gsdmlModule.Id;
                                module.ModuleDesc = gsdmlModule.InfoText;
                                // The image path is cut by the length of the executable folder
                                // only when it starts with it, as in the device image code.
                                module.ModuleImage = string.IsNullOrEmpty(gsdmlModule.ModuleImage) || !gsdmlModule.ModuleImage.StartsWith(ApplicationPaths.ExeFolderPath) ? gsdmlModule.ModuleImage : gsdmlModule.ModuleImage.Substring(ApplicationPaths.ExeFolderPath.Length);
                                module.IsFailSafe = gsdmlModule.IsFailSafe;
                                // An empty module order number is first replaced by the GSDML
                                // order number or by an empty string. This ensures
                                // module.OrderNumber is not null when Contains is called on it a
                                // few lines below.
                                module.OrderNumber = string.IsNullOrEmpty(module.OrderNumber) ? tempOrderNumber : module.OrderNumber;
                                module.IsInterfaceModule = gsdmlModule.IsInterfaceModule;
                                module.Category = ModuleCategory.NONE;

                                // Only vendor ID 42 gets categories. The name is tried first, and
                                // NameId is tried only if the name gives ModuleCategory.NONE.
                                if (vendorId == 42)
                                {
                                    module.SetModuleCategory(gsdmlModule.CategoryId, gsdmlModule.SubCategoryId, gsdmlModule.Name);
                                    if (module.Category == ModuleCategory.NONE)
                                    {
                                        module.SetModuleCategory(gsdmlModule.CategoryId, gsdmlModule.SubCategoryId, gsdmlModule.NameId);
                                    }
                                }

                                if (!string.IsNullOrEmpty(gsdmlModule.OrderNumber))
                                {
                                    // && binds tighter than ||, so the module keeps its own order
                                    // number when the GSDML one contains "*" or when the GSDML one
                                    // has a space and the module's has none. For example, the
                                    // module keeps "AB12" over GSDML "AB 12", but takes GSDML
                                    // "CD34".
                                    module.OrderNumber = gsdmlModule.OrderNumber.Contains("*") || gsdmlModule.OrderNumber.Contains(" ") && !module.OrderNumber.Contains(" ") ? module.OrderNumber : gsdmlModule.OrderNumber;
                                }

                                module.IsGSDMLAvailable = gsdmlModule.IsGsdmlAvailable;

                                // Subslot-based submodules are added only when the result is the
                                // concrete GsdmlModule type.
                                if (gsdmlModule is GsdmlModule)
                                {
                                    SetSubmodules(module, ((GsdmlModule)gsdmlModule).Subslots);
                                }

                                SetVirtualSubmoduleItem(module, gsdmlModule.VirtualSubmoduleItems, submoduleIdentNumber);
                            }

                            // When the GSDML module has exactly as many submodules with this ident
                            // as the device module has submodules, they are paired by position;
                            // otherwise the first match is used.
                            var tempSubmodules = gsdmlModule.Submodules.Where(p => (int)p.SubmoduleIdentNumber == submoduleIdentNumber).ToList();

                            var virtualSubmodule = tempSubmodules.FirstOrDefault();

                            if (tempSubmodules.Count == submodules.Count)
                            {
                                virtualSubmodule = tempSubmodules[i];
                            }

                            // If no plain submodule matches, the submodule items inside the
                            // virtual submodule items are searched for the same ident.
                            if (virtualSubmodule == null)
                            {
                                virtualSubmodule = gsdmlModule.VirtualSubmoduleItems
                                    .SelectMany(p => p.Items.Where(s => (int)s.Submodule.SubmoduleIdentNumber == submoduleIdentNumber))
                                    .FirstOrDefault()?.Submodule;
                            }

                            // Names and Ids are copied to a submodule only when the GSDML module
                            // has virtual items.
                            if (gsdmlModule.VirtualSubmoduleItems.Any() && virtualSubmodule != null)
                            {
                                submodule.Name = virtualSubmodule.Name;
                                submodule.Id = virtualSubmodule.Id;
                            }
                        }
                        else
                        {
                            // A miss at any index marks the module as not found. A later hit for
                            // index 0, processed last, overwrites the name, description and
                            // availability flag.
                            module.ModuleName = "Module not found in loaded GSDML files.";
                            module.ModuleDesc = "Module not found in loaded GSDML files.";
                            module.IsGSDMLAvailable = false;
                        }
                    }
                }

                // Submodules are rebuilt from the GSDML submodule list only when the final match
                // has no virtual submodule items.
                if (gsdmlModule != null && !gsdmlModule.VirtualSubmoduleItems.Any())
                {
                    var newSubmodules = gsdmlModule.Submodules;

                    if (module.SelectedUseableModule != null)
                    {
                        // Case of S7-400 rack. If plug replaces main -> plug submodules (including plug)
                        // Otherwise it is left to main.
                        newSubmodules = module.SelectedUseableModule.Submodules;
                    }

                    // SelectedUseableModule is read as it stands before this call;
                    // UpdateDeviceFromGsdml runs SetUseableModules for the module only after this
                    // method.
                    SetSubmodules(module, newSubmodules, submodules);
                }
            }
            catch (FormatException) { }

            return gsdmlModule;
        }

        /// <summary>
        /// Matches each GSDML submodule to a device submodule by allowed subslot, attaches the
        /// useable-submodule choices, and adds an artificial submodule where the device has none.
        /// It then sets the parametrization flags. Nothing happens when the GSDML list is empty.
        /// </summary>
        public static void SetSubmodules(IModule module, IList<IGsdmlSubmodule> gsdmlSubmodules, List<Submodule> oldSubmodules)
        {
            var availableSubmodules = gsdmlSubmodules.FirstOrDefault();

            if (availableSubmodules != null)
            {
                foreach (var gsdmlSubmodule in gsdmlSubmodules)
                {
                    // A device submodule matches when its subslot number is one of the allowed
                    // subslots of the GSDML submodule; the first such submodule is used.
                    var matchingSubmodule = module.Submodules
                        .FirstOrDefault(s => gsdmlSubmodule.AllowedInSubSlots.Contains(s.SubslotNumber));

                    // A useable candidate must allow every subslot this GSDML submodule allows.
                    // For example, with allowed {1,2}, a candidate allowing {1,2,3} has an
                    // intersection count of 2 and qualifies, while one allowing {1} has a count of
                    // 1 and does not.
                    var useableSubmodules = gsdmlSubmodules
                        .Where(s => s.IsUseableSubmodule &&
                                    s.AllowedInSubSlots.Intersect(gsdmlSubmodule.AllowedInSubSlots).Count() == gsdmlSubmodule.AllowedInSubSlots.Count);

                    var useableSubmoduleList = new List<UseableSubmoduleItem>();

                    foreach (var item in useableSubmodules)
                    {
                        var useableItem = new UseableSubmoduleItem()
                        {
                            AllowedInSubslots = item.AllowedInSubSlots.Select(s => (uint)s).ToList(),
                            Submodule = (GsdmlSubmodule)item,
                            SubmoduleItemTarget = item.Id,
                            UsedInSubslots = item.UsedInSubslots.Select(s => (uint)s).ToList(),
                        };

                        useableSubmoduleList.Add(useableItem);
                    }

                    // The new submodule takes the first allowed subslot, and its selected useable
                    // submodule is the first candidate, or null when there are none.
                    if (matchingSubmodule == null)
                    {
                        // It is necessary to add current submodule (virtual) if it is not added by device itself
                        Submodule submodule = new Submodule()
                        {
                            Id = gsdmlSubmodule.Id,
                            AllowedInSubSlots = gsdmlSubmodule.AllowedInSubSlots,
                            UseableSubmodules = useableSubmoduleList,
                            SelectedUseableSubmodule = useableSubmoduleList.FirstOrDefault(),
                            SubslotNumber = gsdmlSubmodule.AllowedInSubSlots.FirstOrDefault(),
                            SubmoduleIdentNumber = (int)gsdmlSubmodule.SubmoduleIdentNumber,
                            IsUsedForParametrization = true,
                            IsArtificial = true
                        };

                        module.Submodules.Add(submodule);
                    }
                    else
                    {
                        // Update submodule ident number
                        matchingSubmodule.SubmoduleIdentNumber = (int)gsdmlSubmodule.SubmoduleIdentNumber;
                        matchingSubmodule.UseableSubmodules = useableSubmoduleList;
                    }
                }

                // Subslots that no GSDML submodule allows are excluded from parametrization.
                // Subslots allowed by exactly one are included. Subslots allowed by two or more
                // keep whatever flag they already had.
                foreach (var submodule in module.Submodules)
                {
                    var matchingModule = gsdmlSubmodules.FirstOrDefault(s => s.AllowedInSubSlots.Contains(submodule.SubslotNumber));

                    if (matchingModule == null)
                    {
                        submodule.IsUsedForParametrization = false;
                    }
                    else
                    {
                        int matchingCount = gsdmlSubmodules
                            .Where(s => s.AllowedInSubSlots.Contains(submodule.SubslotNumber))
                            .Count();

                        if (matchingCount == 1)
                        {
                            // Only one module is connected to this subslot.
                            submodule.IsUsedForParametrization = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each GSDML subslot, it fills an existing submodule's empty useable list or adds an
        /// artificial submodule for that subslot. Existing non-empty lists are kept.
        /// </summary>
        private static void SetSubmodules(IModule module, IList<SubslotItem> subslots)
        {
            foreach (var subslot in subslots)
            {
                var matchingSubmodule = module.Submodules.FirstOrDefault(p => p.SubslotNumber == subslot.SubslotNumber);

                if (matchingSubmodule != null)
                {
                    // A useable list that is already present is not replaced, so earlier choices
                    // survive repeated updates.
                    if (!matchingSubmodule.UseableSubmodules.Any())
                    {
                        matchingSubmodule.UseableSubmodules = subslot.UseableSubmodules.ToList();
                    }
                }
                else
                {
                    // The new submodule selects the first useable entry, or null if the subslot
                    // offers none.
                    Submodule submodule = new Submodule
                    {
                        UseableSubmodules = subslot.UseableSubmodules.ToList(),
                        SelectedUseableSubmodule = subslot.UseableSubmodules.FirstOrDefault(),
                        SubslotNumber = (int)subslot.SubslotNumber,
                        IsArtificial = true
                    };

                    module.Submodules.Add(submodule);
                }
            }
        }

        /// <summary>
        /// Cleans the module's order number in place and returns it for GSDML lookups. It returns
        /// an empty string when the module has no IM record, or when the order number is empty or
        /// "N/A".
        /// </summary>
        private static string GetOrderNumber(IModule module)
        {
            if (!string.IsNullOrEmpty(module.OrderNumber) && module.OrderNumber != "N/A")
            {
                // NUL characters are removed and surrounding whitespace is trimmed. For example,
                // "AB12\0\0 " becomes "AB12", and that value stays on the module.
                module.OrderNumber = module.OrderNumber.Replace("\0", string.Empty).Trim();
            }

            string orderNumber = string.Empty;

            if (module.IMRecord != null)
            {
                orderNumber = module.OrderNumber == "N/A" || string.IsNullOrEmpty(module.OrderNumber) ? string.Empty : module.OrderNumber;
            }

            return orderNumber;
        }

        /// <summary>
        /// Replaces the module's virtual submodule items with the GSDML list and picks the selected
        /// item again. It keeps the old list when the module already has items and the GSDML list
        /// is empty or starts with the same first item.
        /// </summary>
        private static void SetVirtualSubmoduleItem(IModule module, IList<IGsdmlVirtualSubmoduleItems> virtualSubmoduleItems, int submoduleIdentNumber)
        {
            string submoduleIdentNumberHex = submoduleIdentNumber.ConvertToHex8(true);

            // && binds tighter than ||, so the list is replaced when the module has none, or when
            // the GSDML list is non-empty and its first item differs from the module's first item.
            if (!module.VirtualSubmoduleItems.Any() || virtualSubmoduleItems.Any() && module.VirtualSubmoduleItems[0] != virtualSubmoduleItems[0])
            {
                module.VirtualSubmoduleItems = virtualSubmoduleItems.Cast<VirtualSubmoduleItems>().ToList();

                if (module.SelectedVirtualSubmoduleItem != null)
                {
                    // A prior selection is looked up again by Id in the new list; if no item has
                    // that Id, the selection becomes null.
                    module.SelectedVirtualSubmoduleItem = module.VirtualSubmoduleItems.FirstOrDefault(p => p.Id == module.SelectedVirtualSubmoduleItem.Id);
                }
                else if (!string.IsNullOrEmpty(submoduleIdentNumberHex))
                {
                    // Without a prior selection, candidates must have an ident equal to the
                    // submodule ident as 8-digit hex text, matched by exact string comparison.
                    var virtualItems = module.VirtualSubmoduleItems.Where(
                        p => p.SubmoduleIdentNumber.Equals(submoduleIdentNumberHex, StringComparison.InvariantCulture));

                    if (!string.IsNullOrEmpty(module.OrderNumber))
                    {
                        // When the module has an order number, only candidates that pass
                        // FilterOrderNumbers are considered; if none pass, the selection becomes
                        // null.
                        module.SelectedVirtualSubmoduleItem = virtualItems.FirstOrDefault(
                            p => p.OrderNumber.FilterOrderNumbers(module.OrderNumber));
                    }
                    else
                    {
                        module.SelectedVirtualSubmoduleItem = virtualItems.FirstOrDefault();
                    }
                }
            }
        }

        /// <summary>
        /// Fills the useable-module list for non-zero slots of two device types of vendor 42. The
        /// choices come from the modules allowed by the access point in module 0, and any current
        /// selection is kept when it is still offered.
        /// </summary>
        private static void SetUseableModules(IGsdmlManager gsdmlManager, IDevice device, IModule module)
        {
            if (device.DeviceID == 793 && device.ManufacturerID == 42 && module.SlotNumber != 0)
            {
                IList<IGsdmlModule> gsdmlModules = gsdmlManager.GetUseableModulesFromDap((ushort)device.ManufacturerID, ExtraTreatment.GetDeviceId((ushort)device.DeviceID), device.Modules[0].ModuleIdentNumber.ConvertHexToUInt());

                // For device 793, modules whose Id contains "HART", "COUNTER" or "CNT" are dropped
                // from the choices.
                List<IGsdmlModule> useableModules = gsdmlModules
                    .Where(p => !p.Id.Contains("HART") && !p.Id.Contains("COUNTER") && !p.Id.Contains("CNT")).ToList();

                if (useableModules.Any())
                {
                    // The selection is kept by Id if still present. Otherwise the candidate with
                    // the module's own ident is chosen, and otherwise the first whose Id contains
                    // "DO". If all three fail, the selection becomes null.
                    module.UseableModules = useableModules;

                    // Case when module is plug for some other module
                    module.SelectedUseableModule = useableModules.FirstOrDefault(p => p.Id == module.SelectedUseableModule?.Id)
                        ?? useableModules.FirstOrDefault(p => p.ModuleIdentNumber == module.ModuleIdentNumber.ConvertHexToUInt())
                        ?? useableModules.FirstOrDefault(p => p.Id.Contains("DO")); // This will be a default option
                }
            }
            else if (device.DeviceID == 787 && device.ManufacturerID == 42 && module.SlotNumber != 0)
            {
                IList<IGsdmlModule> gsdmlModules = gsdmlManager.GetUseableModulesFromDap((ushort)device.ManufacturerID, ExtraTreatment.GetDeviceId((ushort)device.DeviceID), device.Modules[0].ModuleIdentNumber.ConvertHexToUInt());

                // For device 787, only modules with the same ident number as this module are
                // offered.
                List<IGsdmlModule> useableModules = gsdmlModules
                    .Where(p => p.ModuleIdentNumber == module.ModuleIdentNumber.ConvertHexToUInt()).ToList();

                if (useableModules.Any())
                {
                    // The selection is kept by Id if still present, otherwise the first offered
                    // module is chosen.
                    module.UseableModules = useableModules;

                    // Case when module is plug for some other module
                    module.SelectedUseableModule = useableModules.FirstOrDefault(p => p.Id == module.SelectedUseableModule?.Id)
                        ?? useableModules.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Builds the category and subcategory strings, using nameId wherever one is missing, and
        /// passes them to the shared classifier, which sets module.Category.
        /// </summary>
        public static void SetModuleCategory(this IModule module, string category, string subCategory, string nameId)
        {
            string cat = category, subCat = subCategory;

            // An empty category replaces both values with nameId, even if a subcategory was given.
            // For example, ("", "X", "N") becomes ("N", "N").
            if (string.IsNullOrEmpty(category))
            {
                cat = nameId;
                subCat = nameId;
            }

            if (string.IsNullOrEmpty(subCat))
            {
                subCat = nameId;
            }

            // When both the subcategory and nameId are null or empty, an empty string is passed
            // instead. For example, ("C", null, null) becomes ("C", "").
            subCat = string.IsNullOrEmpty(subCat) ? string.Empty : subCat;

            categoryClassifier.Classify(module, cat, subCat);

            return;
        }
    }
}
