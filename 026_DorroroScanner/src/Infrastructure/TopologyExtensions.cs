namespace Dorroro.Scanner.Infrastructure
{
    using Domain;
    using Gsdml;
    using Gsdml.Extensions;
    using Gsdml.Interfaces;
    using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
    using Dorroro.Domain.Utils;
    using Dorroro.Domain.TopologyUtils.Factory;
    using Dorroro.Domain.TopologyUtils.Domain;
    using Dorroro.Domain.TopologyUtils;
    using Velteza.Common.Extensions;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// Extension helpers that fill devices and modules from GSDML data, classify modules and decode
    /// version fields.
    /// </summary>
    public static class TopologyExtensions
    {
        /// <summary>
        /// The category classifier acts as the starting point to the chain of responsibility.
        /// </summary>
        private static ICategoryClassifier categoryClassifier = new CategoryClassifierFactory().Create();

        /// <summary>
        /// Updates the given topology by loading the essential device information from GSDML
        /// </summary>
        /// <param name="topology">topology to be updated</param>
        /// <param name="gsdmlManager">GSDML manager which holds all available GSDML files</param>
        public static void UpdateDevicesFromGsdml(this Topology topology, IGsdmlManager gsdmlManager)
        {
            // LINQ OrderBy is stable, so the second OrderBy is the primary key: devices are
            // grouped by ManufacturerID, then by DeviceID.
            var deviceCollection = topology.DeviceCollection.OrderBy(p => p.DeviceID).OrderBy(p => p.ManufacturerID).ToList();
            int lastVendor = 0;
            int lastDevice = 0;
            foreach (var device in deviceCollection)
            {
                if ((device.DeviceID != lastDevice) || (device.ManufacturerID != lastVendor))
                {
                    var manufacturerID = device.ManufacturerIDString;
                    gsdmlManager.DisposeParser(manufacturerID, manufacturerID);
                }
                // Every device is updated and flagged, whether or not a GSDML device was found;
                // IsGSDMLAvailable records which.
                UpdateDeviceFromGsdml(device, gsdmlManager);
                device.IsGSDMLUpdated = true;
            }
        }

        /// <summary>
        /// Updates the given device by loading the essential information from GSDML
        /// </summary>
        /// <param name="device">device to update</param>
        /// <param name="gsdmlManager">GSDML manager which holds all available GSDML files</param>
        public static void UpdateDeviceFromGsdml(this IDevice device, IGsdmlManager gsdmlManager)
        {
            var vendorId = device.ManufacturerIDString;
            var deviceId = device.DeviceIDString;
            // Throws if IMRecord or OrderID is null. Removes every space, e.g. "6ES7 151-1AA04"
            // becomes "6ES7151-1AA04".
            var orderNumber = device.IMRecord.OrderID.Replace(" ", ""); // Remove unnecessary whitespace from order number

            var deviceNode = gsdmlManager.GetDevice(vendorId, deviceId);
            device.IsGSDMLAvailable = deviceNode != null;

            // Get image from GSDML
            if (deviceNode != null)
            {
                GetImageFromGsdml(device, gsdmlManager, deviceNode, vendorId, deviceId, orderNumber);
            }
            else
            {
                GetImageFromLocalDatabase(device, gsdmlManager, vendorId, deviceId, orderNumber);
            }

            // Update basic module info
            foreach (var module in device.Modules.ToList())
            {
                // Iterates a copy, so changes to device.Modules during the update do not disturb
                // the loop.
                UpdateBasicModuleInfoFromGsdml(module, vendorId, deviceId, gsdmlManager);
            }
        }

        /// <summary>
        /// Uses the module image of the first submodule of the first module when it is found and
        /// not empty. If that module has a first submodule but no image is found, DeviceImage is
        /// left unchanged rather than set to the device image.
        /// </summary>
        private static void GetImageFromGsdml(IDevice device, IGsdmlManager gsdmlManager, IGsdmlDevice gsdmlDevice, string vendorId, string deviceId, string orderNumber)
        {
            var module = device.Modules.FirstOrDefault(); // if there are modules, use first module for loading the image file
            if (module != null)
            {
                var submodule = module.Submodules.FirstOrDefault(); // if there are submodules, use first submodule for loading the image file
                if (submodule != null)
                {
                    var moduleIdentNumber = module.ModuleIdentNumber.ParseModuleIdentNumber();
                    var submoduleNode = gsdmlManager.GetModule(vendorId, deviceId, moduleIdentNumber, submodule.SubmoduleIdentNumber, orderNumber, string.Empty, orderNumber);
                    if (submoduleNode != null && !String.IsNullOrEmpty(submoduleNode.ModuleImage))
                    {
                        // Load module image
                        device.DeviceImage = submoduleNode.ModuleImage;
                    }
                }
                else
                {
                    // Load device image
                    device.DeviceImage = gsdmlDevice.DeviceImage;
                }
            }
            else
            {
                // Load device image
                device.DeviceImage = gsdmlDevice.DeviceImage;
            }
        }

        /// <summary>
        /// If the store has no image but the device already has one, it is stored and read back.
        /// DeviceImage then becomes whatever the store returns. If both are empty, DeviceImage
        /// stays as it is.
        /// </summary>
        private static void GetImageFromLocalDatabase(IDevice device, IGsdmlManager gsdmlManager, string vendorId, string deviceId, string orderNumber)
        {
            var image = gsdmlManager.GetImage(vendorId, deviceId, orderNumber);
            if (String.IsNullOrEmpty(image))
            {
                // Image is not available in the local GSDML database, so save the local datbase image to be able to update it later
                if (!String.IsNullOrEmpty(device.DeviceImage))
                {
                    gsdmlManager.AddImage(vendorId, deviceId, orderNumber, device.DeviceImage);

                    // Final update from Db
                    var image2 = gsdmlManager.GetImage(vendorId, deviceId, orderNumber);
                    device.DeviceImage = image2;
                }
            }
            else
            {
                // get device image from GSDML
                device.DeviceImage = image;
            }
        }

        public static void UpdateModulesInfoFromGsdml(this IDevice device, IGsdmlManager gsdmlManager)
        {
            // Only modules not yet resolved from GSDML are retried. The filter runs lazily over a
            // copied list.
            var mods = device.Modules.ToList().Where(m => !m.IsGSDMLAvailable);

            foreach (var module in mods)
            {
                var vendorId = device.ManufacturerIDString;
                var deviceId = device.DeviceIDString;
                UpdateBasicModuleInfoFromGsdml(module, vendorId, deviceId, gsdmlManager);
            }
        }

        /// <summary>
        /// Update specific module informations by reading them from the GSDML manager. This should only be done after all modules are available in <see cref="Topology.DeviceCollection"/>.
        /// </summary>
        /// <param name="module">module to update</param>
        /// <param name="vendorId">manufacturer ID of device</param>
        /// <param name="deviceId">device ID of device</param>
        /// <param name="gsdmlManager">GSDML manager which holds all available GSDML files</param>
        public static IGsdmlModule UpdateBasicModuleInfoFromGsdml(this IModule module, string vendorId, string deviceId, IGsdmlManager gsdmlManager)
        {
            // Returns the lookup made for submodule 0, the last one tried. Returns null when there
            // are no submodules or that lookup finds nothing.
            IGsdmlModule gsdmlModule = null;
            try
            {
                // A FormatException anywhere in the loop is passed to the "Logging Policy" and
                // ends the search. Other exceptions propagate.
                var moduleIdentNumber = module.ModuleIdentNumber.ParseModuleIdentNumber();

                // Requirements: Subslot numbers have to be set, order number has to be set

                // Search for module with every submodule, but start with the last submodule because this one is likely to be the correct and basic one
                for (var i = module.Submodules.ToList().Count - 1; i >= 0; i--)
                {
                    // SetSubmodules can add to this list, but only on the i == 0 pass, which is
                    // the final one, so the loop bounds stay valid.
                    var submodule = module.Submodules[i];
                    var submoduleIdentNumber = submodule.SubmoduleIdentNumber;
                    // Only submodule 0 is looked up with the order number; the others pass an
                    // empty one.
                    var orderNumber = (i == 0 ? GetOrderNumber(module) : string.Empty); // order number is only important for getting the basic module

                    #region Handle V SUBMODULE ITEMS
                    // Handle V_SUBMODULE_ITEMS
                    var virtSubModId = string.Empty;

                    // A selected virtual submodule item overrides the order number for every
                    // submodule, not just submodule 0.
                    if (module.SelectedVirtualSubmoduleItem != null)
                    {
                        virtSubModId = module.SelectedVirtualSubmoduleItem.Id;
                        orderNumber = module.SelectedVirtualSubmoduleItem.OrderNumber;
                    }

                    #endregion

                    // We get the module here for reading the submodule info without actually needing any submodule list
                    gsdmlModule = gsdmlManager.GetModule(vendorId, deviceId, moduleIdentNumber, submoduleIdentNumber, orderNumber, virtSubModId, string.Empty);

                    if (gsdmlModule != null)
                    {
                        // Module-level fields come only from the submodule-0 lookup. Higher
                        // submodules only get their own name and Id.
                        if (i == 0)
                        {
                            module.ModuleName = gsdmlModule.Name;
                            module.ModuleDesc = gsdmlModule.InfoText;
                            module.ModuleImage = gsdmlModule.ModuleImage;
                            module.IsFailSafe = gsdmlModule.IsFailSafe;
                            // Must follow the ModuleName assignment, because an empty category
                            // falls back to ModuleName.
                            module.SetModuleCategory(gsdmlModule.CategoryId, gsdmlModule.SubCategoryId);
                            // The GSDML order number is used unless it is null or contains "*".
                            // For example, "6ES7 1**" keeps the module's own number.
                            module.OrderNumber = gsdmlModule.OrderNumber == null ?
                                module.OrderNumber
                                : gsdmlModule.OrderNumber.Contains("*") ?
                                    module.OrderNumber
                                    : gsdmlModule.OrderNumber;

                            module.IsGSDMLAvailable = gsdmlModule.IsGSDMLAvailable;
                            
                            SetSubmodules(module, gsdmlModule.Subslots);    
                            // Set the V SUBMODULE ITEMS                        
                            SetVirtualSubmoduleItem(module, gsdmlModule.VirtualSubmoduleItems.ToDomainItems(), submoduleIdentNumber);
                        }

                        // update submodule name
                        var indexedSubmodule = gsdmlModule.Submodules.FirstOrDefault(p => p.SubmoduleIdentNumber.ParseHexToIntNumber() == (uint)submoduleIdentNumber);
                        // Compares the hex ident from the GSDML, parsed to uint, with the scanned
                        // ident cast to uint.
                        if (indexedSubmodule != null)
                        {
                            submodule.Name = indexedSubmodule.Name;
                            submodule.Id = indexedSubmodule.Id;
                        }
                    }
                    else
                    {
                        // A miss on any submodule overwrites the name and the flag, but the
                        // submodule-0 pass runs last, so its result is the one that stays.
                        module.ModuleName = "Module not found in loaded GSDML files.";
                        module.ModuleDesc = "Module not found in loaded GSDML files.";
                        module.IsGSDMLAvailable = false;
                    }
                }
            }
            catch (FormatException e)
            {
                ExceptionPolicy.HandleException(e, "Logging Policy");
            }
            return gsdmlModule;
        }

        /// <summary>
        /// Adds a submodule for each GSDML subslot that the module lacks. An existing submodule
        /// keeps its useable list unless that list is empty. SelectedUseableSubmodule is null when
        /// the subslot offers none.
        /// </summary>
        private static void SetSubmodules(IModule module, List<SubslotItem> subslots)
        {
            foreach (var subslot in subslots)
            {
                var subModule = module.Submodules.FirstOrDefault(p => p.SubslotNumber == subslot.SubslotNumber);

                if (subModule != null)
                {
                    subModule.UseableSubmodules = subModule.UseableSubmodules.Any() ?  subModule.UseableSubmodules : subslot.UseableSubmodules.ToDomainItems(); 
                } else 
                {
                    subModule = new Domain.Submodule()
                    {
                        UseableSubmodules = subslot.UseableSubmodules.ToDomainItems(),
                        SelectedUseableSubmodule = subslot.UseableSubmodules.FirstOrDefault().ToDomainItem(),
                        SubslotNumber = (int)subslot.SubslotNumber
                    };
                    module.Submodules.Add(subModule);
                }

            }
        }

        /// <summary>
        /// Strips NUL characters and surrounding whitespace from the module's own OrderNumber in
        /// place. "N/A" and empty give an empty result, as does a null IMRecord even when
        /// OrderNumber is set.
        /// </summary>
        private static string GetOrderNumber(IModule module)
        {
            if (!string.IsNullOrEmpty(module.OrderNumber) && module.OrderNumber != "N/A")
            {
                module.OrderNumber = module.OrderNumber.Replace("\0", string.Empty).Trim();
            }
            var orderNumber = string.Empty;
            if (module.IMRecord != null)
            {
                orderNumber = module.OrderNumber == "N/A" || string.IsNullOrEmpty(module.OrderNumber) ? string.Empty : module.OrderNumber;
            }
            return orderNumber;
        }

        /// <summary>
        /// Set the V_SUBMODULE_ITEM for the given module (module gets items from parameter and selects the valid submodule item)
        /// </summary>
        /// <param name="module">module to update</param>
        /// <param name="virtualSubmoduleItems">available virtual submodule items</param>
        /// <param name="submoduleIdentNumber">submodule ident number used for selecting the item</param>
        public static void SetVirtualSubmoduleItem(IModule module, List<Domain.Gsdml.VirtualSubmoduleItems> virtualSubmoduleItems, int submoduleIdentNumber)
        {
            var submoduleIdentNumberHex = submoduleIdentNumber.ConvertToHex8(true);

            // Only the first call fills the list; once items are present, later calls change
            // nothing.
            if (!module.VirtualSubmoduleItems.Any())
            {
                module.VirtualSubmoduleItems = virtualSubmoduleItems;

                if (module.SelectedVirtualSubmoduleItem != null)
                {
                    // Re-resolves an earlier selection by Id against the new list. The selection
                    // becomes null if that Id is absent.
                    module.SelectedVirtualSubmoduleItem = module.VirtualSubmoduleItems.FirstOrDefault(p => p.Id == module.SelectedVirtualSubmoduleItem.Id);
                    return;
                }
                if (!string.IsNullOrEmpty(submoduleIdentNumberHex))
                {
                    var submoduleIdentNumberItems = module.VirtualSubmoduleItems.Where(p => p.SubmoduleIdentNumber.Equals(submoduleIdentNumberHex, StringComparison.InvariantCulture));
                    if (!string.IsNullOrEmpty(module.OrderNumber))
                    {
                        // With an order number, only an exact match is taken; there is no fallback
                        // to the first item with this ident.
                        module.SelectedVirtualSubmoduleItem = submoduleIdentNumberItems.FirstOrDefault(p => p.OrderNumber.Equals(module.OrderNumber, StringComparison.InvariantCulture));
                        return;
                    }
                    module.SelectedVirtualSubmoduleItem = submoduleIdentNumberItems.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// An empty category makes ModuleName serve as both category and subcategory. A null
        /// subcategory becomes empty because classifiers call Contains on it.
        /// </summary>
        public static void SetModuleCategory(this IModule module, string category, string subCategory)
        {
            var categoryString = category;
            var subCategoryString = subCategory;
            if (string.IsNullOrEmpty(category))
            {
                categoryString = module.ModuleName;
                subCategoryString = module.ModuleName;
            }

            subCategoryString = string.IsNullOrEmpty(subCategoryString) ? string.Empty : subCategoryString;

            // One static chain is shared by every module.
            categoryClassifier.Classify(module, categoryString, subCategoryString);
        }

        /// <summary>
        /// Replaces characters whose low byte is below 32. The byte cast also catches characters
        /// such as U+0100.
        /// </summary>
        public static string ReplaceNonPrintableCharacters(string s, char replaceWith)
        {
            var result = new System.Text.StringBuilder();
            for (var i = 0; i < s.Length; i++)
            {
                var c = s[i];
                if ((byte)c < 32)
                {
                    result.Append(replaceWith);
                }
                else
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }

        public static string DecodeIMVersion(ushort version)
        {
            // High byte is the major number and low byte the minor, so 0x0102 gives "1.2".
            return ReplaceNonPrintableCharacters((version >> 8) + "." + (version & 0xFF), ' ');
        }

        public static string DecodeSWRevision(uint revision)
        {
            var prefix = (byte)((revision & 0xFF000000) >> 24);
            var v = (byte)((revision & 0x00FF0000) >> 16);
            var r = (byte)((revision & 0x0000FF00) >> 8);
            var b = (byte)((revision & 0x000000FF));

            // The top byte is shown as a character: 0x56020103 gives "V2.1.3". A prefix byte below
            // 32 becomes a space.
            return ReplaceNonPrintableCharacters((char)prefix + "" + v + "." + r + "." + b, ' ');
        }

        public static int ParseHex(this string sourceInput)
        {
            var str = sourceInput;
            if (str.StartsWith("0x") || str.StartsWith("0X"))
            {
                str = str.Substring(2);
            }
            // An optional "0x" or "0X" prefix is accepted, so "0x1A" gives 26. "FFFFFFFF" gives
            // -1, nine or more significant digits overflow, and empty or non-hex text throws.
            return int.Parse(str, NumberStyles.AllowHexSpecifier);
        }

        public static void SetDorroroPC(this Topology topology, string pcMac)
        {
            SetDorroroPC(topology, pcMac, string.Empty);
        }

        public static void SetDorroroPC(this Topology topology, string pcMac, string ipAddress)
        {
            // Rebuilt only when there is no PC entry or the MAC has changed. With the same MAC, a
            // new ipAddress is ignored.
            if (topology.DorroroPC == null || topology.DorroroPC.ChassisId != pcMac)
            {
                IDevice DorroroPC = new Device();

                // Physical description
                DorroroPC.ChassisId = pcMac;

                // Logical description
                DorroroPC.DeviceID = int.MaxValue;
                // Lowercased with the invariant culture, so the name does not depend on the
                // machine's locale.
                DorroroPC.DeviceName = Environment.MachineName.ToLower(CultureInfo.InvariantCulture);
                DorroroPC.DeviceType = "DORRORO";
                DorroroPC.IPAddress = ipAddress;

                DorroroPC.RunState = DeviceTopologyState.Ok;

                // Physical port  description
                IPort port = new Port();
                port.MAC = DorroroPC.ChassisId;
                port.NameOfStation = DorroroPC.DeviceName;

                port.PortID = "port-001";
                port.PortDesc = "port-001";
                port.PortIfIndex = 1;

                DorroroPC.AddPort(port);
                topology.DorroroPC = (Device)DorroroPC;
            }
        }
    }
}
