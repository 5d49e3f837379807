namespace Dorroro.IoCheckerApplication.ControllerConfiguration
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;
    using ModulesInterop;
    using Dorroro.Domain;
    using Dorroro.Domain.Interfaces;
    using Velteza.Network.Communication.PacketCommunication.Builders;
    using Velteza.Network.Communication.PacketCommunication.Domain;
    using Velteza.Network.Controller.Builders.Domain;
    using Velteza.Network.Controller.Builders.Utilities;
    using Velteza.Scanner.Domain.Utils;

    /// <summary>
    /// Represents the io test configuration io device.
    /// </summary>
    /// <seealso cref="IProfinetConfigurationDevice" />
    public class IoTestConfigurationDevice : IProfinetConfigurationDevice
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="IoTestConfigurationDevice"/> class.
        /// </summary>
        public IoTestConfigurationDevice()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IoTestConfigurationDevice"/> class.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="modules">The modules.</param>
        /// <param name="ioCheckerProcessingData">The io checker processing data.</param>
        public IoTestConfigurationDevice(IDevice device, ICollection<IoCheckerModule> modules, IIoCheckerProcessingData ioCheckerProcessingData)
        {
            // The AR UUID is derived from the device chassis MAC address, so the same device
            // always gets the same AR UUID.
            this.Device = device;
            this.UseFailSafe = ioCheckerProcessingData.UseFailSafe;
            this.ArUuid = device.ChassisId.CreateArUuidFromMacAddress();

            // Fixed UDP port for the CM initiator.
            const ushort BtlCmInitiatorUdpRtPort = 34962;
            var cmInitiatorObjectUuid = new Uuid("dea00000-6c97-11d1-8271-006400f9002a");

            // Fixed single-AR communication values; any change must stay consistent with what the
            // controller builder expects.
            this.ControllerPort = 0xC001;
            this.InputCrFrameId = 0xBB80;
            this.OutputCrFrameId = 0xBB81;
            this.SendClockFactor = 0x20;
            this.ReductionRatio = 0x80;
            // Devices listed in the extra-treatment set get the additional high bit on top of the
            // base AR properties value 0x11.
            this.ArProperties = ExtraTreatment.CmInitiatorUuidChangedDevices.Contains(this.Device.DeviceID) ? 0x40000011u : 0x11u;
            this.ArType = BuilderArTypeEnum.IOCARSingle;
            this.NameOfStation = this.Device.NameOfStation;
            this.IpAddress = this.Device.IpAddress;
            this.SubnetMask = this.Device.NetworkMask;
            // The MAC address is converted from dash to colon notation, for example
            // 00-1B-1B-00-00-01 becomes 00:1B:1B:00:00:01.
            this.CmInitiatorMacAddress = ioCheckerProcessingData.MacAddress.Replace("-", ":");
            this.CmInitiatorUdpRtPort = BtlCmInitiatorUdpRtPort;
            this.CmInitiatorStationName = ioCheckerProcessingData.NameOfStation;
            this.CmInitiatorObjectUuid = cmInitiatorObjectUuid;
            this.CmInitiatorActivityTimeoutFactor = 200;
            this.CapturePath = ioCheckerProcessingData.CapturePath;
            this.ConfigureRedundancyAr(modules);

            // Modules are created last because the filtering reads UseFailSafe, which must already
            // be set.
            this.CreateModules(this.Device, modules);
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets the cm initiator MAC address.
        /// </summary>
        /// <value>
        /// The cm initiator MAC address.
        /// </value>
        public string CmInitiatorMacAddress { get; set; }

        /// <summary>
        /// Gets the cm initiator udp rt port.
        /// </summary>
        /// <value>
        /// The cm initiator udp rt port.
        /// </value>
        public ushort CmInitiatorUdpRtPort { get; set; }

        /// <summary>
        /// Gets the name of the cm initiator station.
        /// </summary>
        /// <value>
        /// The name of the cm initiator station.
        /// </value>
        public string CmInitiatorStationName { get; set; }

        /// <summary>
        /// Gets the cm initiator activity timeout factor.
        /// </summary>
        /// <value>
        /// The cm initiator activity timeout factor.
        /// </value>
        public ushort CmInitiatorActivityTimeoutFactor { get; set; }

        /// <summary>
        /// Gets the cm initiator object UUID.
        /// </summary>
        /// <value>
        /// The cm initiator object UUID.
        /// </value>
        [XmlIgnore]
        public Uuid CmInitiatorObjectUuid { get; set; }

        /// <summary>
        /// Gets the cm initiator object UUID.
        /// </summary>
        /// <value>
        /// The cm initiator object UUID.
        /// </value>
        public string IoCmInitiatorObjectUuid => this.CmInitiatorObjectUuid.RpcUuid.Uuid;

        /// <summary>
        /// Gets the name of the station.
        /// </summary>
        /// <value>
        /// The name of the station.
        /// </value>
        public string NameOfStation { get; set; }

        /// <summary>
        /// Gets the ip address.
        /// </summary>
        /// <value>
        /// The ip address.
        /// </value>
        public string IpAddress { get; set; }

        /// <summary>
        /// Gets the subnet mask.
        /// </summary>
        /// <value>
        /// The subnet mask.
        /// </value>
        public string SubnetMask { get; set; }

        /// <summary>
        /// Gets the ar uuid.
        /// </summary>
        /// <value>
        /// The ar uuid.
        /// </value>
        [XmlIgnore]
        public Uuid ArUuid { get; set; }

        /// <summary>
        /// Gets the io ar uuid.
        /// </summary>
        /// <value>
        /// The io ar uuid.
        /// </value>
        public string IoArUuid => this.ArUuid.RpcUuid.Uuid;

        /// <summary>
        /// Gets the controller port.
        /// </summary>
        /// <value>
        /// The controller port.
        /// </value>
        public ushort ControllerPort { get; set; }

        /// <summary>
        /// Gets the input cr frame id.
        /// </summary>
        /// <value>
        /// The input cr frame id.
        /// </value>
        public ushort InputCrFrameId { get; set; }

        /// <summary>
        /// Gets the output cr frame id.
        /// </summary>
        /// <value>
        /// The output cr frame id.
        /// </value>
        public ushort OutputCrFrameId { get; set; }

        /// <summary>
        /// Gets the send clock factor.
        /// </summary>
        /// <value>
        /// The send clock factor.
        /// </value>
        public ushort SendClockFactor { get; set; }

        /// <summary>
        /// Gets the reduction ratio.
        /// </summary>
        /// <value>
        /// The reduction ratio.
        /// </value>
        public ushort ReductionRatio { get; set; }

        /// <summary>
        /// Gets the ar properties.
        /// </summary>
        /// <value>
        /// The ar properties.
        /// </value>
        public uint ArProperties { get; set; }

        /// <summary>
        /// Gets the ar type.
        /// </summary>
        /// <value>
        /// The ar type.
        /// </value>
        public BuilderArTypeEnum ArType { get; set; }

        /// <summary>
        /// Gets the Controller Modules.
        /// </summary>
        /// <value>
        /// The Controller Modules.
        /// </value>
        [XmlIgnore]
        public IList<IProfinetConfigurationModule> Modules { get; set; }

        /// <summary>
        /// Gets the Controller Modules.
        /// </summary>
        /// <value>
        /// The Controller Modules.
        /// </value>
        public List<IoTestConfigurationModule> IoModules => this.Modules.Cast<IoTestConfigurationModule>().ToList();

        /// <summary>
        /// Gets the device.
        /// </summary>
        /// <value>
        /// The device.
        /// </value>
        [XmlIgnore]
        public IDevice Device { get; }

        /// <summary>
        /// Gets a value indicating whether [use fail safe].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [use fail safe]; otherwise, <c>false</c>.
        /// </value>
        public bool UseFailSafe { get; }

        /// <summary>
        /// Gets the path where the capture files are saved.
        /// </summary>
        /// <value>
        /// The capture path.
        /// </value>
        public string CapturePath { get; set; }

        /// <summary>
        /// Gets the redundancy portion of the data hold time after the receipt of an error indication which permits the evaluation of the switch over condition.
        /// The data hold time range requirements are identical to the CPM.DataHoldFactor defined in IEC 61158-6-10.
        /// </summary>
        /// <value>
        /// The redundancy data hold factor.
        /// </value>
        public ushort RedundancyDataHoldFactor { get; set; }

        #endregion

        #region private methods

        /// <summary>
        /// Creates the modules for the controller device.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="modules">The modules.</param>
        private void CreateModules(IDevice device, ICollection<IoCheckerModule> modules)
        {
            // Replaces any previous module list so that only the filtered modules remain.
            this.Modules = new List<IProfinetConfigurationModule>();

            var filteredModules = this.FilterModules(device, modules);
            foreach (var module in filteredModules)
            {
                var ioTestConfigurationModule = new IoTestConfigurationModule(module);
                this.Modules.Add(ioTestConfigurationModule);
            }
        }

        /// <summary>
        /// Filters the modules.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="modules">The modules.</param>
        /// <returns></returns>
        private List<IoCheckerModule> FilterModules(IDevice device, ICollection<IoCheckerModule> modules)
        {
            // Modules are ordered by module index so that the created configuration follows the
            // slot order.
            var filteredModules = modules.OrderBy(p => p.Module.ModuleIndex).ToList();
            var filteredModulesWithoutFailsafes = new List<IoCheckerModule>();

            var failsafes = filteredModules.Where(p => p.Category == IoCheckerModuleCategory.Failsafe).ToList();

            // With exactly two fail-safe modules, one per interface, only the one matching the
            // connected interface is kept.
            if (failsafes.Count == 2)
            {
                var connectedInterface = device.Interfaces.FirstOrDefault(p => p.IsConnected);
                // The index of the connected interface selects which fail-safe entry is kept;
                // without a connected interface the second entry is kept. This relies on the
                // fail-safe order matching the interface order.
                var failsafeToRemoveIndex = connectedInterface != null ? device.Interfaces.IndexOf(connectedInterface) : 1;

                // After this removal the list holds only the fail-safe modules to drop from the
                // result.
                failsafes.RemoveAt(failsafeToRemoveIndex);

                // Detete failsafe which is not connected to the device
                foreach (var failsafe in failsafes)
                {
                    filteredModules.Remove(failsafe);
                }
            }

            foreach (var module in filteredModules)
            {
                // Do not process unsupported and unknown modules and only process failsafes when the useFailsafe checkbox is checked.
                if (module.Module.IsFailSafe && !this.UseFailSafe)
                {
                    // Fail-safe modules are skipped entirely when fail-safe use is off, whatever
                    // their category.
                    continue;
                }

                // Unsupported, unknown and disabled modules are never configured.
                if (module.Category != IoCheckerModuleCategory.Unsupported && module.Category != IoCheckerModuleCategory.Unknown && module.IsDisabled == false)
                {
                    filteredModulesWithoutFailsafes.Add(module);
                }
            }

            return filteredModulesWithoutFailsafes;
        }

        /// <summary>
        /// Configures the redundancy ar.
        /// </summary>
        /// <param name="modules">The modules.</param>
        private void ConfigureRedundancyAr(ICollection<IoCheckerModule> modules)
        {
            // Redundancy applies only when exactly two fail-safe modules are present, matching the
            // pair handled in FilterModules.
            if (modules.ToList().Where(p => p.Category == IoCheckerModuleCategory.Failsafe).ToList().Count == 2)
            {
                var enabledInterface = this.Device.Interfaces.FirstOrDefault(p => p.IsConnected);
                // Without a connected interface the single-AR settings from the constructor stay
                // in effect.
                if (enabledInterface != null)
                {
                    this.NameOfStation = enabledInterface.NameOfStation;
                    this.IpAddress = enabledInterface.IpAddress;
                    this.SubnetMask = enabledInterface.NetworkMask;
                    // The redundant AR uses its own property bits and its own AR type in place of
                    // the single-AR values.
                    this.ArProperties = 0x60000011u;
                    this.ArType = BuilderArTypeEnum.IOCARRedundant;
                    // The redundancy AR UUID combines the interface MAC address with the interface
                    // index, so each interface gets a distinct UUID.
                    this.ArUuid = enabledInterface.ChassisId.CreateRedundancyArUuidFromMacAddress(this.Device.Interfaces.IndexOf(enabledInterface));
                    this.RedundancyDataHoldFactor = 561;
                }
            }
        }

        #endregion
    }
}
