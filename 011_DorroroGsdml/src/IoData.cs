using System.Collections.Generic;
using System.Linq;
using Dorroro.Gsdml.Interfaces;

namespace Dorroro.Gsdml
{
    /// <summary>
    /// IO data layout of a module. Equality looks only at the input and output item sequences, not
    /// at the lengths or data sizes.
    /// </summary>
    public class IoData
    {
        public int IOPS_Length { get; set; }
        public int IOCS_Length { get; set; }
        public List<DataItem> Input { get; set; }
        public List<DataItem> Output { get; set; }
        public int InputDataSize { get; set; }
        public int OutputDataSize { get; set; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public IoData()
        {
            Input = new List<DataItem>();
            Output = new List<DataItem>();
        }

        /// <summary>
        /// Determines whether the specified object is an IoData object with equal input and output data items.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object"/> to compare with the current <see cref="IoData"/>.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object"/> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            IoData data = obj as IoData;
            // SequenceEqual compares items in order with their own Equals, so the same items in
            // another order count as different. A null Input or Output list makes it throw
            // ArgumentNullException.
            return data != null && Input.SequenceEqual(data.Input) && Output.SequenceEqual(data.Output);
        }

        /// <summary>
        /// Gets the hash code for the IoData object.
        /// </summary>
        /// <returns>A hash code for the current <see cref="IoData"/>.</returns>
        public override int GetHashCode()
        {
            // Uses only the item counts, which matches Equals because equal sequences have equal
            // counts. Example: 2 inputs and 3 outputs give 33 * 2 + 3 = 69.
            return 33 * Input.Count + Output.Count;
        }

    }

    /// <summary>
    /// Object with IO data special for gsdml files.
    /// </summary>
    public class IoDataGsdml
    {
        /// <summary>
        /// Length of the IOPS.
        /// </summary>
        public uint IOPS_Length { get; set; }

        /// <summary>
        /// Length of the IOCS.
        /// </summary>
        public uint IOCS_Length { get; set; }

        /// <summary>
        /// List of module input data items.
        /// </summary>
        public List<DataItemGsdml> Input { get; set; }

        /// <summary>
        /// List of module output data items.
        /// </summary>
        public List<DataItemGsdml> Output { get; set; }

        /// <summary>
        /// Size of the input data.
        /// </summary>
        public int InputDataSize { get; set; }

        /// <summary>
        /// Size of the output data.
        /// </summary>
        public int OutputDataSize { get; set; }

        /// <summary>
        /// Kategory of the module.
        /// </summary>
        public ModuleCategory Category { get; set; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public IoDataGsdml()
        {
            this.Input = new List<DataItemGsdml>();
            this.Output = new List<DataItemGsdml>();
        }
    }
}
