/*
 * Bundles the old and new interface configuration of a device with the DHCP identifier and its
 * type, the chosen interface and flags about the outcome of a parameter change. The constructor
 * copies both station names out of the configurations once, so OldDeviceName is not updated when
 * OldConfiguration is set later. IsConfigurationPossible is true only when both configurations are
 * present.
 */
namespace Dorroro.Common.Domain
{
    using Dorroro.Domain;
    using Interfaces;
    using Velteza.Network.Communication.PacketCommunication.Builders;

    public class DeviceConfiguration
    {
        public DeviceConfiguration(IPnInterfaceBase oldConfiguration, IPnInterfaceBase newConfiguration, string dhcpIdentifier, BuilderDhcpIdentType dhcpIdentType = BuilderDhcpIdentType.ClientIdentifier, IPnInterfaceBase selectedInterface = null)
        {
            this.OldConfiguration = oldConfiguration;
            this.NewConfiguration = newConfiguration;
            this.DhcpIdentifier = dhcpIdentifier;
            this.DhcpIdentType = dhcpIdentType;

            // Names start as empty strings, so a null configuration leaves its name empty rather
            // than null.
            this.OldDeviceName =string.Empty;
            this.NewDeviceName = string.Empty;

            if (this.OldConfiguration != null)
            {
                this.OldDeviceName = this.OldConfiguration.NameOfStation;
            }
            if (this.NewConfiguration != null)
            {
                this.NewDeviceName = this.NewConfiguration.NameOfStation;
            }

            this.SelectedInterface = selectedInterface;
        }

        public BuilderDhcpIdentType DhcpIdentType { get; set; }

        public IPnInterfaceBase OldConfiguration { get; set; }

        /// <summary>
        /// NewConfiguration and NewDeviceName have private setters, so they keep the values the
        /// constructor gave them.
        /// </summary>
        public IPnInterfaceBase NewConfiguration { get; private set; }

        public IPnInterfaceBase SelectedInterface { get; set; }

        public Topology CurrentTopology { get; set; }

        public string OldDeviceName { get; set; }

        public string NewDeviceName { get; private set; }

        public string DhcpIdentifier { get; set; }

        public bool ParametrizationFailed { get; set; }

        /// <summary>
        /// A permanent change writes the new parameter to the retentive memory (non volatile, is permanent after power off).
        /// </summary>
        public bool IsChangePermanent { get; set; }

        public bool IsConfigurationPossible
        {
            get { return this.OldConfiguration != null && this.NewConfiguration != null; }
        }
    }
}
