/*
 * Builds a PnInterface from an AML communication interface. Addressing and station name come from
 * its first Node child when that node's Type is Ethernet. Its CommunicationPort descendants are
 * converted into ports that inherit the interface's station name.
 */
namespace Dorroro.Core.TopologyImporters.AML.Converters
{
    using System;
    using System.Linq;

    using Dorroro.Core.TopologyImporters.AML.Helpers;
    using Dorroro.Domain;
    using Dorroro.Domain.Utils;

    using Velteza.CAx.Service.Domain.CAEX;
    using Velteza.CAx.Service.Extensions;
    using Velteza.CAx.Service.Utils;
    using Velteza.Common.ConverterPattern;
    using Velteza.Common.ConverterPattern.Extensions;
    using Velteza.PlatformDependent.Extensions;
    internal class InterfaceConverter : AmlBaseCustomConverter<InternalElementType, PnInterface>
    {
        private int macAddressCounter;

        public InterfaceConverter(CustomConverters converters)
            : base(converters) { }

        protected override string Message
        {
            get { return "Converting Interface"; }
        }

        protected override PnInterface ConvertAmlType(InternalElementType amlInterface, Action<string> setMessage, Action cancelConversion)
        {
            // XId is the interface's Label attribute, or empty when absent.
            var pnInterface = new PnInterface() { XId = amlInterface.GetAttributeOrDefault("Label", string.Empty) };

            var node = amlInterface.GetDescendantsOfRole(AmlRoles.Node).FirstOrDefault();

            // A missing or non-Ethernet node leaves IP, mask, gateway and station name at their
            // defaults.
            if (node != null && node.GetAttributeOrDefault("Type", string.Empty) == "Ethernet")
            {
                pnInterface.IpAddress = node.GetAttributeOrDefault("NetworkAddress", string.Empty);
                pnInterface.NetworkMask = node.GetAttributeOrDefault("SubnetMask", string.Empty);
                pnInterface.GatewayIp = node.GetAttributeOrDefault("RouterAddress", string.Empty);
                // The ProfinetDeviceName is normalised without validation, unlike the device-level
                // name in DeviceConverter.
                pnInterface.NameOfStation = DeviceNameConverter.GetNetworkDeviceNameWithoutValidation(node.GetAttributeOrDefault("ProfinetDeviceName", string.Empty));
            }

            // Ports sort by PositionNumber, so a port without one, treated as 0, comes first.
            pnInterface.PortList = amlInterface.GetAllDescendantsOfRole(AmlRoles.CommunicationPort)
                .OrderBy(p => p.GetAttributeOrDefault<int>("PositionNumber", default(int)))
                .Convert<InternalElementType, Port>(Converters, setMessage, cancelConversion)
                .Cast<IPort>().ToSerializableCollection();

            // Ports are named only after the interface name is settled. DeviceConverter may later
            // overwrite these names when no interface has a name.
            foreach (var port in pnInterface.PortList)
            {
                port.NameOfStation = pnInterface.NameOfStation;
            }

            return pnInterface;
        }

        private string GetMacAddress(int id)
        {

            var unusedCounter = 12 - id.ToString().Length;
            var counterSpace = new string('0', unusedCounter);

            var macWithoutColons = string.Format("{0}{1}", counterSpace, id);
            var mac = string.Join(":", Enumerable.Range(0, 6).Select(i => macWithoutColons.Substring(i * 2, 2)));

            return mac;
        }
    }
}
