using Dorroro.Common.Domain;
using Velteza.Network.Communication.PacketCommunication.Builders;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Core.DcpManager.DcpSet.Domain
{
    /// <summary>
    /// What one set run writes to which interface, taken from the device configuration.
    /// </summary>
    public class DcpSetParameters
    {
        public DcpSetParameters(DeviceConfiguration configuration)
        {
            SelectedDevice = (configuration.SelectedInterface ?? configuration.OldConfiguration) as IScannerDevice;
            Interface = configuration.SelectedInterface ?? configuration.OldConfiguration;
            NameOfStation = configuration.NewConfiguration?.NameOfStation;
            IpAddress = configuration.NewConfiguration?.IpAddress;
            SubnetMask = configuration.NewConfiguration?.NetworkMask;
            Gateway = configuration.NewConfiguration?.GatewayIp;
            IsPermanent = configuration.IsChangePermanent;
            UseDhcp = !string.IsNullOrEmpty(configuration.DhcpIdentifier);
            DhcpClientId = configuration.DhcpIdentifier;
            DhcpIdentification = configuration.DhcpIdentType == BuilderDhcpIdentType.MacAddress ? DhcpIdentificationType.MacAddress
                : configuration.DhcpIdentType == BuilderDhcpIdentType.NameOfStation ? DhcpIdentificationType.DeviceName : DhcpIdentificationType.ClientId;
        }

        /// <summary>
        /// The device the messages name; null when an interface of it is configured.
        /// </summary>
        public IScannerDevice SelectedDevice { get; }

        /// <summary>
        /// The interface the DCP requests go to.
        /// </summary>
        public IScannerPnInterfaceBase Interface { get; }

        public string NameOfStation { get; }

        public string IpAddress { get; }

        public string SubnetMask { get; }

        public string Gateway { get; }

        public bool IsPermanent { get; }

        public bool UseDhcp { get; }

        public string DhcpClientId { get; }

        public DhcpIdentificationType DhcpIdentification { get; }
    }
}
