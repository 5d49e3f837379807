/*
 * Converts a TiaProject to a Topology directly, without the converter set. A first pass builds a
 * Device for each TIA device, with PN interfaces and ports, and records TIA-to-Dorroro mappings. A
 * second pass finds each connection's endpoints by their chain of ids and links the mapped
 * objects. Chassis ids are made from a counter, not read from the project.
 */
using System.Collections.Generic;
using System.Linq;
using Dorroro.Domain;
using Velteza.Common.Base;
using Velteza.Tia.Openness.Interop.Domain;
using Velteza.Tia.Openness.Interop.Domain.HW;
using Velteza.Tia.Openness.Interop.Enums;

namespace Dorroro.Core.TopologyImporters.TIA
{
    public class TiaToDorroroTopologyConverter
    {
        public Result<Topology> Convert(TiaProject tiaProject)
        {
            // These maps are keyed by the TIA objects of this project. The connection pass finds
            // the same instances again and uses them to reach their Dorroro counterparts.
            var topologyDevices = new Dictionary<TiaDevice, Device>();
            var topologyPorts = new Dictionary<TiaPort, Port>();

            var topology = new Topology()
            {
                ProjectName = tiaProject.Name,
                IsStep7 = true
            };
            // The counter is shared by every interface of every device, so each interface gets a
            // different chassis id; the first one is 00:00:00:00:00:01.
            var lastId = 1;

            foreach (var tiaDevice in tiaProject.Devices)
            {
                var device = new Device()
                {
                    DeviceName = GetRealNameOfDevice(tiaDevice),
                    DeviceType = tiaDevice.TypeName
                };

                foreach (var rack in tiaDevice.Racks)
                {
                    // Only modules that have interfaces are visited, in position order. That order
                    // decides which interface comes first for the device-level fields below.
                    foreach (var tiaModule in rack.Modules.Where(m => m.Interfaces.Any()).OrderBy(m => m.PositionNumber))
                    {
                        foreach (var tiaInterface in tiaModule.Interfaces)
                        {
                            var pnInterface = new PnInterface()
                            {
                                DeviceName = device.DeviceName,
                                DeviceType = device.DeviceType,
                                IpAddress = tiaInterface.IpAddress,
                                SubnetName = tiaInterface.Subnet,
                                NetworkMask = tiaInterface.SubnetMask,
                                Role = ConvertOperatingModeToRole(tiaInterface.OperatingMode),
                                XId = tiaInterface.Label,
                                ChassisId = GetMacAddress(lastId++)
                            };

                            // Port numbering restarts at 1 for each interface.
                            int lastPortIndex = 1;

                            foreach (var tiaPort in tiaInterface.Ports)
                            {
                                var port = new Port()
                                {
                                    PortGlobalIndex = lastPortIndex++,
                                    NameOfStation = device.DeviceName,
                                    PortID = tiaPort.Name
                                };

                                // Dictionary.Add throws if the same TiaPort is reached twice; the
                                // same applies to devices further down.
                                topologyPorts.Add(tiaPort, port);
                                pnInterface.AddPort(port);
                            }

                            device.AddInterface(pnInterface);
                        }
                    }
                }

                // The first interface supplies the device's chassis id, address, mask and role. A
                // device with no interfaces keeps its defaults for these.
                var representativeInterface = device.Interfaces.FirstOrDefault();

                if (representativeInterface != null)
                {
                    device.ChassisId = representativeInterface.ChassisId;
                    device.IpAddress = representativeInterface.IpAddress;
                    device.NetworkMask = representativeInterface.NetworkMask;
                    device.Role = representativeInterface.Role;
                }

                topologyDevices.Add(tiaDevice, device);
                topology.AddDevice(device);
            }

            foreach (var tiaConnection in tiaProject.Connections)
            {
                // The endpoint is found by walking device, rack, module, interface and port ids. A
                // missing step yields null through the ?. chain.
                var sourceDevice = tiaProject.Devices.FirstOrDefault(d => d.Id == tiaConnection.SourceDeviceId);
                var sourcePort = sourceDevice?.Racks
                    .FirstOrDefault(r => r.Id == tiaConnection.SourceRackId)?
                    .Modules.FirstOrDefault(m => m.Id == tiaConnection.SourceModuleId)?
                    .Interfaces.FirstOrDefault(i => i.Id == tiaConnection.SourceInterfaceId)?
                    .Ports.FirstOrDefault(p => p.Id == tiaConnection.SourcePortId);

                var targetDevice = tiaProject.Devices.FirstOrDefault(d => d.Id == tiaConnection.TargetDeviceId);
                var targetPort = targetDevice?.Racks
                    .FirstOrDefault(r => r.Id == tiaConnection.TargetRackId)?
                    .Modules.FirstOrDefault(m => m.Id == tiaConnection.TargetModuleId)?
                    .Interfaces.FirstOrDefault(i => i.Id == tiaConnection.TargetInterfaceId)?
                    .Ports.FirstOrDefault(p => p.Id == tiaConnection.TargetPortId);

                // A connection with any unresolved endpoint is skipped without error.
                if (sourceDevice != null && sourcePort != null && targetDevice != null && targetPort != null)
                {
                    // The indexers find entries because every port reached by the walk belongs to
                    // an interface, so the first pass registered its module.
                    var mappedSourceDevice = topologyDevices[sourceDevice];
                    var mappedSourcePort = topologyPorts[sourcePort];
                    var mappedTargetDevice = topologyDevices[targetDevice];
                    var mappedTargetPort = topologyPorts[targetPort];

                    var connection = new Connection(mappedSourceDevice, mappedTargetDevice, mappedSourcePort, mappedTargetPort);
                    topology.Connections.Add(connection);
                }
            }

            // The result is always a success; unresolved connections only shrink the connection
            // list.
            return Result.Ok(topology);
        }

        private DeviceRole ConvertOperatingModeToRole(InterfaceOperatingModeEnum operatingMode)
        {
            // Device is tested before Controller, so a mode with both flags maps to Device.
            if (operatingMode.HasFlag(InterfaceOperatingModeEnum.D_Device))
            {
                return DeviceRole.Device;
            }

            if (operatingMode.HasFlag(InterfaceOperatingModeEnum.C_Controller))
            {
                return DeviceRole.Controller;
            }

            return DeviceRole.Unspecified;
        }

        /// <summary>
        /// Left-pads the decimal id with zeros to 12 characters and joins six two-character pairs
        /// with colons. For example, 42 gives 000000000042, which becomes 00:00:00:00:00:42. The
        /// digits are decimal, so 10 gives 00:00:00:00:00:10.
        /// </summary>
        private string GetMacAddress(int id)
        {
            var numberOfZeros = 12 - id.ToString().Length;
            var baseMac = new string('0', numberOfZeros);
            var mac = $"{baseMac}{id}";

            return string.Join(":", Enumerable.Range(0, 6).Select(i => mac.Substring(i * 2, 2)));
        }

        /// <summary>
        /// Uses the name of the first module, in rack and module order, that is classified as
        /// Devices or NetCPU. If no module matches, the TIA device name is used.
        /// </summary>
        private string GetRealNameOfDevice(TiaDevice tiaDevice)
        {
            var module = tiaDevice.Racks
                .SelectMany(rack => rack.Modules, (rack, module) => new
                {
                    rack,
                    module
                })
                .Where(a => a.module.Classification == ModuleClassificationEnum.Devices || a.module.Classification == ModuleClassificationEnum.NetCPU)
                .Select(a => a.module)
                .FirstOrDefault();
            return module == null ? tiaDevice.Name : module.Name;
        }
    }
}
