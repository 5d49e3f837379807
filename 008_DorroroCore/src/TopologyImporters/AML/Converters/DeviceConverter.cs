/*
 * Turns an AML device element into a Device. It finds the first DeviceItem descendant and converts
 * that item's DeviceItem descendants into modules, and their communication interfaces into
 * PnInterface objects, through the shared converter registry. A CPU or HeadModule item, when
 * present, supplies the name, type, role, order number and firmware. The station name is then
 * taken from the interfaces or a fallback name and pushed down to ports and interfaces. Each
 * result is also stored in DeviceDictionary.
 */
namespace Dorroro.Core.TopologyImporters.AML.Converters
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Dorroro.Core.TopologyImporters.AML.Extensions;
    using Dorroro.Core.TopologyImporters.AML.Helpers;
    using Dorroro.Domain;
    using Dorroro.Domain.Utils;

    using Velteza.CAx.Service.Domain.CAEX;
    using Velteza.CAx.Service.Extensions;
    using Velteza.CAx.Service.Utils;
    using Velteza.Common.ConverterPattern;
    using Velteza.Common.ConverterPattern.Extensions;
    using Velteza.PlatformDependent.Extensions;
    internal class DeviceConverter : AmlBaseCustomConverter<InternalElementType, Device>
    {
        /// <summary>
        /// Maps each converted AML element to its Device. Add throws if one converter instance
        /// converts the same element twice.
        /// </summary>
        public readonly Dictionary<InternalElementType, Device> DeviceDictionary;

        public DeviceConverter(CustomConverters converters)
            : base(converters)
        {
            DeviceDictionary = new Dictionary<InternalElementType, Device>();
        }

        protected override string Message
        {
            get { return "Converting Device"; }
        }

        protected override Device ConvertAmlType(InternalElementType amlDevice, Action<string> setMessage, Action cancelConversion)
        {
            var device = new Device();
            var rootDeviceItem = amlDevice.GetDescendantsOfRole(AmlRoles.DeviceItem).FirstOrDefault();

            // With no DeviceItem there is nothing to read, so the element yields null and is not
            // recorded in DeviceDictionary.
            if (rootDeviceItem == null)
                return default(Device);

            // Modules follow PositionNumber. An item without one counts as 0 and sorts first, and
            // OrderBy keeps document order among ties.
            device.Modules = rootDeviceItem.GetDescendantsOfRole(AmlRoles.DeviceItem)
                .OrderBy(p => p.GetAttributeOrDefault<int>("PositionNumber", default(int)))
                .Convert<InternalElementType, Module>(Converters, setMessage, cancelConversion)
                .Cast<IModule>()
                .ToSerializableCollection();

            // Interfaces come only from items passing FilterModulesWithDriveCliqueInterfaces and
            // have bus adapters resolved against the root item. Any interface left with no ports
            // after conversion is dropped.
            device.Interfaces = rootDeviceItem.GetDescendantsOfRole(AmlRoles.DeviceItem)
                .OrderBy(p => p.GetAttributeOrDefault<int>("PositionNumber", default(int)))
                .FilterModulesWithDriveCliqueInterfaces().SelectMany(m => m.GetAllDescendantsOfRole(AmlRoles.CommunicationInterface))
                .ResolveBusAdapters(rootDeviceItem)
                .Convert<InternalElementType, PnInterface>(Converters, setMessage, cancelConversion)
                .Where(i => i.PortList.Any())
                .Cast<IPnInterface>()
                .ToSerializableCollection();

            // Picks the first item in descendant order whose DeviceItemType is CPU or HeadModule.
            // PositionNumber plays no part in this choice.
            var cpuItem = rootDeviceItem.GetDescendantsOfRole(AmlRoles.DeviceItem)
                .FirstOrDefault(m => m.GetAttributeOrDefault("DeviceItemType", string.Empty) == "CPU" || m.GetAttributeOrDefault("DeviceItemType", string.Empty) == "HeadModule");

            var deviceName = DeviceNameConverter.GetNetworkDeviceName(amlDevice.Name);
            var typeName = string.Empty;
            var role = DeviceRole.Device;
            var orderNumber = rootDeviceItem.GetAttributeOrDefault<string>("TypeIdentifier", string.Empty).ExtractMlfbFromTypeIdentifier();
            var firmwareVersion = string.Empty;

            if (cpuItem != null)
            {
                deviceName = DeviceNameConverter.GetNetworkDeviceName(cpuItem.Name);
                typeName = cpuItem.GetAttributeOrDefault<string>("TypeName", string.Empty);
                // Only a CPU makes the device a Controller. A HeadModule keeps the Device role.
                role = cpuItem.GetAttributeOrDefault("DeviceItemType", string.Empty) == "CPU" ? DeviceRole.Controller : DeviceRole.Device;
                orderNumber = cpuItem.GetAttributeOrDefault<string>("TypeIdentifier", string.Empty).ExtractMlfbFromTypeIdentifier();
                firmwareVersion = cpuItem.GetAttributeOrDefault<string>("FirmwareVersion", string.Empty);
            }

            device.UpdateDeviceName();
            device.UpdateIpSuite();

            // The first interface carrying a station name wins. For example, interfaces named ""
            // and "plc1" give the device "plc1".
            var nonEmptyInterface = device.Interfaces.FirstOrDefault(p => !string.IsNullOrEmpty(p.NameOfStation));

            if (nonEmptyInterface != null)
            {
                device.NameOfStation = nonEmptyInterface.NameOfStation;
            }

            // If the device still has no name, it falls back to the CPU or device element name.
            // That name is copied to every port and to each interface that lacks one.
            if (string.IsNullOrEmpty(device.NameOfStation))
            {
                device.NameOfStation = deviceName;

                foreach (var port in device.PortList)
                {
                    port.NameOfStation = deviceName;
                }

                foreach (var pnInterface in device.Interfaces)
                {
                    if (string.IsNullOrEmpty(pnInterface.NameOfStation))
                    {
                        pnInterface.NameOfStation = deviceName;
                    }
                }
            }


            device.DeviceType = typeName;
            device.Role = role;
            device.ImRecord = new IMData()
            {
                SoftwareRevision = firmwareVersion,
                OrderID = orderNumber
            };

            DeviceDictionary.Add(amlDevice, device);

            return device;
        }
    }
}
