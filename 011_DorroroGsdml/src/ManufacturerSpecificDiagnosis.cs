namespace Dorroro.Gsdml
{
    /// <summary>
    /// Device specific diagnosis which is created from channel diagnosis elements of the gsdml file. The error types are defined in the PNIO specification (see DS_AddData_***.xsd).
    /// </summary>
    public class ManufacturerSpecificDiagnosis
    {
        /// <summary>
        /// Name of the diagnosis.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Data type of the diagnosis.
        /// </summary>
        public string DataType { get; set; }

        /// <summary>
        /// Byte offset of the diagnosis address.
        /// </summary>
        public string ByteOffset { get; set; }

        /// <summary>
        /// Bit offset of the diagnosis address.
        /// </summary>
        public string BitOffset { get; set; }

        /// <summary>
        /// Bit length of the diagnosis.
        /// </summary>
        public string BitLength { get; set; }
    }
}
