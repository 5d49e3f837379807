/*
 * Turns a TIA connection between two ports into a domain Connection by resolving both ends against
 * devices and ports that are already converted. Each end is found by matching device, rack,
 * module, interface and port ids, starting from the keys of the converters' device dictionary. The
 * matching domain device and port are then read from the device and port dictionaries, so devices
 * and ports must be converted before connections. When both ends resolve, each port is given its
 * peer's port id, chassis id, station name and a new remote point.
 */
namespace Dorroro.Core.TopologyImporters.TIA.Converters
{
    using Extensions;
    using Dorroro.Domain;
    using Velteza.Common.ConverterPattern;
    using Velteza.Tia.Openness.Interop.Domain.Network;
    using Velteza.Tia.Openness.Interop.Domain.HW;
    using System;
    using System.Linq;

    internal class TiaToDorroroConnectionConverter :
        CustomConverter<TiaConnection, Connection>
    {
        private readonly CustomConverters converters;

        public TiaToDorroroConnectionConverter(CustomConverters converters)
        {
            this.converters = converters;
        }

        public override Connection Convert(
            TiaConnection tiaConnection, Action<string> setMessage = null,
            Action cancelConversion = null)
        {
            Connection resultConnection = null;
            // The keys are source TiaDevice objects. Matching here is by Id, and the key that
            // matches then indexes the same dictionary below.
            var deviceKeys = converters.GetDeviceDictionary().Keys;

            var sourceDevice =
                deviceKeys.FirstOrDefault(d => d.Id == tiaConnection.SourceDeviceId);
            // Each null-conditional step stops at the first id with no match, which leaves
            // sourcePort null instead of throwing.
            var sourcePort =
                sourceDevice?.Racks.FirstOrDefault(r => r.Id == tiaConnection.SourceRackId)
                     ?.Modules.FirstOrDefault(m => m.Id == tiaConnection.SourceModuleId)
                     ?.Interfaces.FirstOrDefault(i => i.Id == tiaConnection.SourceInterfaceId)
                     ?.Ports.FirstOrDefault(p => p.Id == tiaConnection.SourcePortId);

            var targetDevice =
                deviceKeys.FirstOrDefault(d => d.Id == tiaConnection.TargetDeviceId);
            var targetPort =
                targetDevice?.Racks.FirstOrDefault(r => r.Id == tiaConnection.TargetRackId)
                     ?.Modules.FirstOrDefault(m => m.Id == tiaConnection.TargetModuleId)
                     ?.Interfaces.FirstOrDefault(i => i.Id == tiaConnection.TargetInterfaceId)
                     ?.Ports.FirstOrDefault(p => p.Id == tiaConnection.TargetPortId);

            // If any end is unresolved, nothing is created and null is returned.
            if (sourceDevice != null && sourcePort != null && targetDevice != null &&
                targetPort != null)
            {
                var leftDevice = converters.GetDeviceDictionary()[sourceDevice];
                // The port dictionary is indexed directly, so a TiaPort that was found but never
                // converted throws KeyNotFoundException.
                var leftPort = converters.GetPortDictionary()[sourcePort];

                var rightDevice = converters.GetDeviceDictionary()[targetDevice];
                var rightPort = converters.GetPortDictionary()[targetPort];

                resultConnection = new Connection(
                    leftDevice, rightDevice, leftPort, rightPort);

                // The link data is mirrored so each port describes its peer. The ChassisId copied
                // as MAC is the one the device converter takes from a device's first interface.
                leftPort.RemotePortID = rightPort.PortID;
                rightPort.RemotePortID = leftPort.PortID;

                leftPort.RemoteMAC = rightDevice.ChassisId;
                rightPort.RemoteMAC = leftDevice.ChassisId;

                leftPort.RemoteNameOfStation = rightDevice.NameOfStation;
                rightPort.RemoteNameOfStation = leftDevice.NameOfStation;

                leftPort.RemChassisIdSubtype = 4;
                rightPort.RemChassisIdSubtype = 4;

                // This must follow the assignments above, because the remote point copies the
                // port's current remote values.
                CreateRemotePoints(leftPort);
                CreateRemotePoints(rightPort);
            }

            return resultConnection;
        }

        private void CreateRemotePoints(Port port)
        {
            // The key is the current entry count, so a port's first connection gets key 0 and a
            // second gets key 1, and entries accumulate per connection.
            port.RemotePoints.Add(port.RemotePoints.Count, new RemotePoint
            {
                RemotePortID = port.RemotePortID,
                RemoteNameOfStation = port.RemoteNameOfStation,
                RemoteMAC = port.RemoteMAC
            });
        }
    }
}
