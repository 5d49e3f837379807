namespace Dorroro.IoCheckerApplication.ControllerConfiguration
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;
    using Velteza.Network.Controller.Builders.Domain;

    /// <summary>
    /// Represents the io test configuration io data.
    /// </summary>
    /// <seealso cref="Velteza.Network.Controller.Builders.Domain.IProfinetConfigurationIoData" />
    public class IoTestConfigurationIoData : IProfinetConfigurationIoData
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="IoTestConfigurationIoData"/> class.
        /// </summary>
        public IoTestConfigurationIoData()
        {
            // Both lists are created here so that IoInputs and IoOutputs never operate on null.
            this.Inputs = new List<IProfinetConfigurationDataItem>();
            this.Outputs = new List<IProfinetConfigurationDataItem>();
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets the Controller Inputs.
        /// </summary>
        /// <value>
        /// The Controller Inputs.
        /// </value>
        [XmlIgnore]
        public IList<IProfinetConfigurationDataItem> Inputs { get; set; }

        /// <summary>
        /// Gets the io test configuration input item list.
        /// </summary>
        /// <value>
        /// The io inputs.
        /// </value>
        public List<IoTestConfigurationDataItem> IoInputs => this.Inputs.Cast<IoTestConfigurationDataItem>().ToList();

        /// <summary>
        /// Gets the Controller Outputs.
        /// </summary>
        /// <value>
        /// The Controller Outputs.
        /// </value>
        [XmlIgnore]
        public IList<IProfinetConfigurationDataItem> Outputs { get; set; }

        /// <summary>
        /// Gets the io test configuration output item list.
        /// </summary>
        /// <value>
        /// The io outputs.
        /// </value>
        public List<IoTestConfigurationDataItem> IoOutputs => this.Outputs.Cast<IoTestConfigurationDataItem>().ToList();

        #endregion
    }
}
