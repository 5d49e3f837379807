namespace Dorroro.IoCheckerApplication.ControllerConfiguration
{
    using Dorroro.Domain.Gsdml;
    using Velteza.Network.Controller.Builders.Domain;

    /// <summary>
    /// Represents the io test configuration record.
    /// </summary>
    /// <seealso cref="IProfinetConfigurationRecord" />
    public class IoTestConfigurationRecord : IProfinetConfigurationRecord
    {
        #region private fields

        /// <summary>
        /// The f record
        /// </summary>
        private readonly FConfigurationRecord fRecord;

        /// <summary>
        /// The record
        /// </summary>
        private readonly ConfigurationRecord record;

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="IoTestConfigurationRecord"/> class.
        /// </summary>
        public IoTestConfigurationRecord()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IoTestConfigurationRecord"/> class.
        /// </summary>
        /// <param name="fRecord">The f.</param>
        public IoTestConfigurationRecord(FConfigurationRecord fRecord)
        {
            // The F-record index is assigned without a cast, while the plain record index below is
            // narrowed to ushort.
            this.fRecord = fRecord;
            this.Index = fRecord.Index;
            this.Data = fRecord.Data;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IoTestConfigurationRecord"/> class.
        /// </summary>
        /// <param name="record">The record.</param>
        public IoTestConfigurationRecord(ConfigurationRecord record)
        {
            this.record = record;
            // The index is truncated to 16 bits; values above 65535 would wrap.
            this.Index = (ushort)record.Index;
            this.Data = record.Data;
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets the index.
        /// </summary>
        /// <value>
        /// The index.
        /// </value>
        public ushort Index { get; set; }

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        public byte[] Data { get; set; }

        #endregion
    }
}
