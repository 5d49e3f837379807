namespace Dorroro.Core.TopologyImporters.AML.Converters
{
    using System;

    using Dorroro.Core.TopologyImporters.AML.Extensions;
    using Dorroro.Core.TopologyImporters.AML.Helpers;
    using Dorroro.Domain;

    using Velteza.CAx.Service.Domain.CAEX;
    using Velteza.Common.ConverterPattern;

    /// <summary>
    /// Turns a link between two port interfaces into a connection between the converted devices
    /// and fills each port with the neighbour's details. Devices must be converted first.
    /// </summary>
    internal class ConnectionConverter : AmlBaseCustomConverter<SystemUnitClassTypeInternalLink, Connection>
    {
        public ConnectionConverter(CustomConverters converters)
            : base(converters)
        {
        }

        protected override string Message
        {
            get { return "Converting Connection"; }
        }

        protected override Connection ConvertAmlType(SystemUnitClassTypeInternalLink link, Action<string> setMessage, Action cancelConversion)
        {
            var portDictionary = Converters.GetPortDictionary();
            var sourcePortElement = link.PartnerSideA?.Owner;
            var targetPortElement = link.PartnerSideB?.Owner;
            var sourceDevice = FindDevice(sourcePortElement);
            var targetDevice = FindDevice(targetPortElement);

            // A link whose ends were not converted (a filtered device, a port outside an
            // interface) is dropped: null is not added to the connection list.
            if (sourceDevice == null || targetDevice == null
                || !portDictionary.TryGetValue(sourcePortElement, out var leftPort)
                || !portDictionary.TryGetValue(targetPortElement, out var rightPort))
            {
                return null;
            }

            leftPort.RemotePortID = rightPort.PortID;
            rightPort.RemotePortID = leftPort.PortID;

            leftPort.RemoteMAC = targetDevice.ChassisId;
            rightPort.RemoteMAC = sourceDevice.ChassisId;

            leftPort.RemoteNameOfStation = targetDevice.NameOfStation;
            rightPort.RemoteNameOfStation = sourceDevice.NameOfStation;

            leftPort.RemChassisIdSubtype = 4;
            rightPort.RemChassisIdSubtype = 4;

            AddRemotePoint(leftPort);
            AddRemotePoint(rightPort);

            return new Connection(sourceDevice, targetDevice, leftPort, rightPort);
        }

        /// <summary>
        /// The converted device that holds the port element (its nearest converted ancestor).
        /// </summary>
        private Device FindDevice(InternalElementType portElement)
        {
            var deviceDictionary = Converters.GetDeviceDictionary();
            for (var element = portElement?.Parent; element != null; element = element.Parent)
            {
                if (deviceDictionary.TryGetValue(element, out var device))
                    return device;
            }

            return null;
        }

        private static void AddRemotePoint(Port port)
        {
            port.RemotePoints.Add(port.RemotePoints.Count, new RemotePoint
            {
                RemotePortID = port.RemotePortID,
                RemoteNameOfStation = port.RemoteNameOfStation,
                RemoteMAC = port.RemoteMAC
            });
        }
    }
}
