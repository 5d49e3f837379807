namespace Dorroro.IoCheckerApplication.ControllerConfiguration
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;
    using Dorroro.Domain;
    using Velteza.Network.Controller.Builders.Domain;

    /// <summary>
    /// Represents the io test configuration submodule.
    /// </summary>
    /// <seealso cref="IProfinetConfigurationSubmodule" />
    public class IoTestConfigurationSubmodule : IProfinetConfigurationSubmodule
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="IoTestConfigurationSubmodule"/> class.
        /// </summary>
        public IoTestConfigurationSubmodule()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IoTestConfigurationSubmodule"/> class.
        /// </summary>
        /// <param name="submodule">The submodule.</param>
        public IoTestConfigurationSubmodule(Submodule submodule)
        {
            // Slot and ident values are narrowed to the widths used in the controller
            // configuration.
            this.Submodule = submodule;
            this.Subslot = (ushort)this.Submodule.SubslotNumber;
            this.SubmoduleIdentNumber = (uint)this.Submodule.SubmoduleIdentNumber;

            // Records must be created before the IO data; both read only the given submodule.
            this.CreateRecords(submodule);
            this.CreateIoData(submodule);
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets the subslot.
        /// </summary>
        /// <value>
        /// The subslot.
        /// </value>
        public ushort Subslot { get; set; }

        /// <summary>
        /// Gets the submodule ident number.
        /// </summary>
        /// <value>
        /// The submodule ident number.
        /// </value>
        public uint SubmoduleIdentNumber { get; set; }

        /// <summary>
        /// Gets the Controller Modules.
        /// </summary>
        /// <value>
        /// The Controller Modules.
        /// </value>
        [XmlIgnore]
        public IList<IProfinetConfigurationRecord> Records { get; set; }

        /// <summary>
        /// Gets the io test configuration record list.
        /// </summary>
        /// <value>
        /// The io records.
        /// </value>
        public List<IoTestConfigurationRecord> IoRecords => this.Records.Cast<IoTestConfigurationRecord>().ToList();

        /// <summary>
        /// Gets the f record.
        /// </summary>
        /// <value>
        /// The f record.
        /// </value>
        [XmlIgnore]
        public IProfinetConfigurationRecord FRecord { get; set; }

        /// <summary>
        /// Gets the io test configuration f record.
        /// </summary>
        /// <value>
        /// The io f record.
        /// </value>
        public IoTestConfigurationRecord IoFRecord => this.FRecord as IoTestConfigurationRecord;

        /// <summary>
        /// Gets the io data.
        /// </summary>
        /// <value>
        /// The io data.
        /// </value>
        [XmlIgnore]
        public IProfinetConfigurationIoData IoData { get; set; }

        /// <summary>
        /// Gets the io test configuration io data.
        /// </summary>
        /// <value>
        /// The io io data.
        /// </value>
        public IoTestConfigurationIoData IoIoData => this.IoData as IoTestConfigurationIoData;

        /// <summary>
        /// Gets the submodule.
        /// </summary>
        /// <value>
        /// The submodule.
        /// </value>
        [XmlIgnore]
        public Submodule Submodule { get; }

        #endregion

        #region private methods

        /// <summary>
        /// Creates the records.
        /// </summary>
        /// <param name="submodule">The submodule.</param>
        private void CreateRecords(Submodule submodule)
        {
            this.Records = new List<IProfinetConfigurationRecord>();
            // Each plain configuration record becomes one serialized record, and their order is
            // kept.
            foreach (var record in submodule.ConfigurationRecords.Records)
            {
                var ioTestConfigurationRecord = new IoTestConfigurationRecord(record);
                this.Records.Add(ioTestConfigurationRecord);
            }

            // A virtual F-record or a missing one leaves FRecord null, and the serialized
            // IoFRecord is then null too.
            if (submodule.ConfigurationRecords.FRecord != null && !submodule.ConfigurationRecords.FRecord.IsVirtual)
            {
                this.FRecord = new IoTestConfigurationRecord(submodule.ConfigurationRecords.FRecord);
            }
        }

        /// <summary>
        /// Creates the io data.
        /// </summary>
        /// <param name="submodule">The submodule.</param>
        private void CreateIoData(Submodule submodule)
        {
            // Starts with empty input and output lists, so a submodule without IO data still
            // yields an IO data object.
            this.IoData = new IoTestConfigurationIoData();

            // Inputs and outputs are copied separately and keep their source order.
            foreach (var dataItem in submodule.IoDataInfo.Input)
            {
                var ioTestConfigurationDataItem = new IoTestConfigurationDataItem(dataItem);
                this.IoData.Inputs.Add(ioTestConfigurationDataItem);
            }

            foreach (var dataItem in submodule.IoDataInfo.Output)
            {
                var ioTestConfigurationDataItem = new IoTestConfigurationDataItem(dataItem);
                this.IoData.Outputs.Add(ioTestConfigurationDataItem);
            }
        }

        #endregion
    }
}
