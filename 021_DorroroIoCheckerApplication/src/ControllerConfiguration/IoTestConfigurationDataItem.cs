namespace Dorroro.IoCheckerApplication.ControllerConfiguration
{
    using Dorroro.Domain.Gsdml;
    using Velteza.Network.Controller.Builders.Domain;
    using Velteza.Network.Controller.Builders.Utilities;

    /// <summary>
    /// Represents the io test configuration io data item.
    /// </summary>
    /// <seealso cref="Velteza.Network.Controller.Builders.Domain.IProfinetConfigurationDataItem" />
    public class IoTestConfigurationDataItem : IProfinetConfigurationDataItem
    {
        #region private fields

        /// <summary>
        /// The data item
        /// </summary>
        private DataItem dataItem;

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="IoTestConfigurationDataItem"/> class.
        /// </summary>
        public IoTestConfigurationDataItem()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IoTestConfigurationDataItem"/> class.
        /// </summary>
        /// <param name="dataItem">The data item.</param>
        public IoTestConfigurationDataItem(DataItem dataItem)
        {
            // The parameterless constructor exists for XML serialization; this one copies the
            // values from the GSDML data item.
            this.dataItem = dataItem;
            // The controller names the GSDML data types alike; a type it does not know is Unknown.
            this.DataType = System.Enum.TryParse(dataItem.DataType.ToString(), out ConfigurationParameterDataType dataType) ? dataType : ConfigurationParameterDataType.Unknown;
            // The source length is cast to unsigned; a negative source length would wrap to a
            // large value.
            this.Length = (uint)dataItem.Length;
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets the configuration parameter data type.
        /// </summary>
        /// <value>
        /// The type of the data.
        /// </value>
        public ConfigurationParameterDataType DataType { get; set; }

        /// <summary>
        /// Gets the Length in Bits.
        /// </summary>
        /// <value>
        /// The length.
        /// </value>
        public uint Length { get; set; }

        #endregion
    }
}
