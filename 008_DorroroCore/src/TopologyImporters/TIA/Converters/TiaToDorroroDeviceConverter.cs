/*
 * Builds a domain Device from a TIA device, converting its interfaces and modules through the
 * shared converters and taking identity data from its controlling module. Name, type, firmware and
 * order number come from the first module, across racks in order, that is classified as CPU or
 * IOController, with a different fallback for each when none exists. The first converted interface
 * supplies chassis id, IP address and mask, and every port takes the device name as its station
 * name. Each result is recorded in DeviceDictionary under its source TiaDevice, so a device can be
 * converted only once.
 */
namespace Dorroro.Core.TopologyImporters.TIA.Converters
{
    using Dorroro.Domain;
    using Velteza.Common.ConverterPattern;
    using Velteza.Common.ConverterPattern.Extensions;
    using Velteza.Tia.Openness.Interop.Extensions;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Practices.EnterpriseLibrary.Common.Utility;
    using Velteza.Tia.Openness.Interop.Domain.HW;
    using Velteza.Tia.Openness.Interop.Enums;
    using Utilities.Extensions;

    internal class TiaToDorroroDeviceConverter : CustomConverter<TiaDevice, Device>
    {
        /// <summary>
        /// Passed to the nested interface and module conversions so they use the same converter
        /// set.
        /// </summary>
        private readonly CustomConverters converters;

        public TiaToDorroroDeviceConverter(CustomConverters converters)
        {
            this.converters = converters;
            DeviceDictionary = new Dictionary<TiaDevice, Device>();
        }

        /// <summary>
        /// Maps each converted TiaDevice to its domain Device and is filled by Convert in call
        /// order.
        /// </summary>
        public Dictionary<TiaDevice, Device> DeviceDictionary { get; }

        public override Device Convert(
            TiaDevice tiaDevice, Action<string> setMessage = null,
            Action cancelConversion = null)
        {
            var device = new Device
            {
                DeviceName = GetRealNameOfDevice(tiaDevice),
                DeviceType = GetDeviceType(tiaDevice),
                Type = GetDeviceType(tiaDevice),
                Role = GetRole(tiaDevice),
                Interfaces = tiaDevice.Interfaces()
                                      .Convert<TiaInterface, PnInterface>(converters,
                                          setMessage, cancelConversion)
                                      .Cast<IPnInterface>().ToSerializableCollection(),
                Modules = tiaDevice.Modules()
                                   .Convert<TiaModule, Module>(converters, setMessage,
                                       cancelConversion)
                                   .Cast<IModule>().ToSerializableCollection(),
                ImRecord =
                {
                    SoftwareRevision = GetFirmwareVersion(tiaDevice),
                    OrderID = GetOrderNumber(tiaDevice)
                },
            };

            // This runs after the initializer, so it uses the resolved DeviceName: for example, a
            // CPU module's name rather than the TIA device name.
            device.PortList.ForEach(p => p.NameOfStation = device.DeviceName);

            var originNetworkInterface = device.Interfaces.FirstOrDefault();
            // With no interfaces, chassis id, IP address and mask keep their defaults.
            if (originNetworkInterface != null)
            {
                device.ChassisId = originNetworkInterface.ChassisId;
                device.IpAddress = originNetworkInterface.IpAddress;
                device.NetworkMask = originNetworkInterface.NetworkMask;
            }

            // Add throws ArgumentException if this TiaDevice was already converted.
            DeviceDictionary.Add(tiaDevice, device);
            return device;
        }

        /// <summary>
        /// For a rack holding a power module and then a CPU, the CPU's name is used. With no CPU or
        /// IOController module, the TIA device name is used.
        /// </summary>
        private string GetRealNameOfDevice(TiaDevice tiaDevice)
        {
            var module = tiaDevice.Racks.SelectMany(
                                       rack => rack.Modules,
                                       (rack, module) => new { rack, module })
                                  .Where(a => a.module.Classification ==
                                              ModuleClassificationEnum.CPU ||
                                              a.module.Classification ==
                                              ModuleClassificationEnum.IOController)
                                  .Select(a => a.module).FirstOrDefault();

            return module == null ? tiaDevice.Name : module.Name;
        }

        /// <summary>
        /// Uses the same module search as the name and falls back to the TIA device's TypeName.
        /// </summary>
        private string GetDeviceType(TiaDevice tiaDevice)
        {
            var module = tiaDevice.Racks.SelectMany(
                                       rack => rack.Modules,
                                       (rack, module) => new { rack, module })
                                  .Where(a => a.module.Classification ==
                                              ModuleClassificationEnum.CPU ||
                                              a.module.Classification ==
                                              ModuleClassificationEnum.IOController)
                                  .Select(a => a.module).FirstOrDefault();

            return module == null ? tiaDevice.TypeName : module.TypeName;
        }

        private string GetFirmwareVersion(TiaDevice tiaDevice)
        {
            // Falls back to the first interface's Parent, and to an empty string when the device
            // has no interfaces either.
            var module = tiaDevice.Racks.SelectMany(
                                       rack => rack.Modules,
                                       (rack, module) => new { rack, module })
                                  .Where(a => a.module.Classification ==
                                              ModuleClassificationEnum.CPU ||
                                              a.module.Classification ==
                                              ModuleClassificationEnum.IOController)
                                  .Select(a => a.module).FirstOrDefault() ??
                         tiaDevice.Interfaces().FirstOrDefault()?.Parent;
            return module == null ? string.Empty : module.FirmwareVersion;
        }

        private string GetOrderNumber(TiaDevice tiaDevice)
        {
            var module = tiaDevice.Racks.SelectMany(
                                       rack => rack.Modules,
                                       (rack, module) => new { rack, module })
                                  .Where(a => a.module.Classification ==
                                              ModuleClassificationEnum.CPU ||
                                              a.module.Classification ==
                                              ModuleClassificationEnum.IOController)
                                  .Select(a => a.module).FirstOrDefault() ??
                         tiaDevice.Interfaces().FirstOrDefault()?.Parent;
            // In the last fallback the first rack's order number is used, which throws
            // InvalidOperationException when the device has no racks.
            return module == null ? tiaDevice.Racks.First().OrderNumber : module.OrderNumber;
        }

        private DeviceRole GetRole(TiaDevice tiaDevice)
        {
            var role = DeviceRole.Device;
            // Only a CPU makes a controller. A device whose only match is an IOController module
            // stays DeviceRole.Device, even though that module supplies its name.
            if (tiaDevice.Racks.Any(r => r.Modules
                                          .Any(m => m.Classification ==
                                                    ModuleClassificationEnum.CPU)))
            {
                role = DeviceRole.Controller;
            }

            return role;
        }
    }
}
