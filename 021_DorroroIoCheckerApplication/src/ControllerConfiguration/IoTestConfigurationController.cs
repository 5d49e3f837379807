namespace Dorroro.IoCheckerApplication.ControllerConfiguration
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;
    using ModulesInterop;
    using Dorroro.Domain;
    using Dorroro.Domain.Interfaces;
    using Velteza.Network.Controller.Builders.Domain;
    using Velteza.Services.Xml;

    /// <summary>
    /// Represents the Io test configuration controller.
    /// </summary>
    /// <seealso cref="IProfinetConfigurationController" />
    public class IoTestConfigurationController : IProfinetConfigurationController
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="IoTestConfigurationController"/> class.
        /// </summary>
        public IoTestConfigurationController()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IoTestConfigurationController"/> class.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="modules">The modules.</param>
        /// <param name="ioCheckerProcessingData">The io checker processing data.</param>
        public IoTestConfigurationController(IDevice device, ICollection<IoCheckerModule> modules, IIoCheckerProcessingData ioCheckerProcessingData)
        {
            // This overload builds the whole tree at once: device, modules, submodules, records
            // and IO data.
            this.CreateDevice(device, modules, ioCheckerProcessingData);
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets the io controller configuration devices.
        /// </summary>
        /// <value>
        /// The devices.
        /// </value>
        [XmlIgnore]
        public IList<IProfinetConfigurationDevice> Devices { get; set; }

        /// <summary>
        /// Gets the io devices.
        /// </summary>
        /// <value>
        /// The io devices.
        /// </value>
        public List<IoTestConfigurationDevice> IoDevices => this.Devices.Cast<IoTestConfigurationDevice>().ToList();

        #endregion

        #region private methods

        /// <summary>
        /// Creates the device.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="modules">The modules.</param>
        /// <param name="ioCheckerProcessingData">The io checker processing data.</param>
        private void CreateDevice(IDevice device, ICollection<IoCheckerModule> modules, IIoCheckerProcessingData ioCheckerProcessingData)
        {
            // The controller always holds exactly one device, the one scanned for the test.
            this.Devices = new List<IProfinetConfigurationDevice>();
            var ioTestConfigurationDevice = new IoTestConfigurationDevice(device, modules, ioCheckerProcessingData);
            this.Devices.Add(ioTestConfigurationDevice);
        }

        #endregion

        #region public methods

        /// <summary>
        /// Serializes the specified configuration path.
        /// </summary>
        /// <param name="configurationPath">The configuration path.</param>
        public void Serialize(string configurationPath)
        {
            // Only the public non-ignored members are written; each interface-typed list is
            // excluded and emitted through its concrete Io* list counterpart instead, because
            // XmlSerializer cannot serialize interface-typed members.
            XmlService.Serialize(this, configurationPath);
        }

        #endregion
    }
}
