namespace ModulesInterop
{
    /// <summary>
    /// Record for module
    /// </summary>
    public class ModuleRecord : IModuleRecord
    {
        public ModuleRecordTypeEnum Type { get; set; }

        /// <summary>
        /// Gets or sets the API.
        /// </summary>
        /// <value>The API.</value>
        public int Api { get; set; }

        /// <summary>
        /// Gets or sets the slot number.
        /// </summary>
        /// <value>The slot number.</value>
        public int SlotNumber { get; set; }

        /// <summary>
        /// Gets or sets the subslot number.
        /// </summary>
        /// <value>The subslot number.</value>
        public int SubslotNumber { get; set; }

        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        /// <value>The index.</value>
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets the length of the record.
        /// </summary>
        /// <value>The length of the record.</value>
        public int RecordLength { get; set; }

        /// <summary>
        /// Gets or sets the record data.
        /// </summary>
        /// <value>The record data.</value>
        public byte[] RecordData { get; set; }
    }
}
