namespace ModulesInterop.ModuleTemplates.ASiModule.ViewModels
{
    /// <summary>
    /// Container with two data views
    /// </summary>
    public class ASiDataContainer
    {
        readonly int dataIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="ASiDataContainer" /> class.
        /// </summary>
        /// <param name="index">            The index.</param>
        public ASiDataContainer(int index)
        {
            // Index 1 gives bits 1 and 2; index 2 gives bits 3 and 4.
            dataIndex = (index * 2) - 1;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is empty.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is empty; otherwise, <c>false</c>.
        /// </value>
        public bool IsEmpty => LeftBit == null || RightBit == null;

        /// <summary>
        /// Gets or sets the left bit.
        /// </summary>
        /// <value>
        /// The left bit.
        /// </value>
        public ASiDataViewModel LeftBit{ get; set; }

        /// <summary>
        /// Gets or sets the right bit.
        /// </summary>
        /// <value>
        /// The right bit.
        /// </value>
        public ASiDataViewModel RightBit{ get; set; }

        /// <summary>
        /// Adds the data.
        /// </summary>
        /// <param name="data">The data.</param>
        public void AddData(ASiDataViewModel data)
        {
            if (LeftBit == null)
            {
                LeftBit = data;
                LeftBit.DataIndex = dataIndex;
            }

            else
            {
                // A third bit is ignored once both bits are set.
                if (RightBit != null)
                {
                    return;
                }

                RightBit = data;
                RightBit.DataIndex = dataIndex + 1;
            }
        }

        /// <summary>
        /// Sets the index of the absolute data.
        /// </summary>
        /// <param name="index">The index.</param>
        public void SetAbsoluteDataIndex(int index)
        {
            // Eight numbers are reserved per slave index. For example, slave 3 bit 2 gives 2 + 2 *
            // 8 = 18. Slave 0 yields negative values.
            LeftBit.AbsoluteDataIndex = LeftBit.DataIndex + ((index - 1) * 8);
            RightBit.AbsoluteDataIndex = LeftBit.AbsoluteDataIndex + 1;
            LeftBit.ByteIndex = index;
            RightBit.ByteIndex = index;
        }

        /// <summary>
        /// Sets the address.
        /// </summary>
        /// <param name="address">The address.</param>
        public void SetAddress(string address)
        {
            LeftBit.SlaveAddress = address;
            RightBit.SlaveAddress = address;
        }
    }
}
