using System.Collections.Generic;

namespace Velteza.Gsdml.Domain.Interfaces
{
    /// <summary>
    /// Input and output data of a submodule.
    /// </summary>
    public interface IGsdmlIoData
    {
        int IOPS_Length { get; set; }

        int IOCS_Length { get; set; }

        /// <summary>
        /// InputDataSize and OutputDataSize are set on their own; this interface does not derive
        /// them from the Input and Output lists.
        /// </summary>
        int InputDataSize { get; set; }

        int OutputDataSize { get; set; }

        IList<IGsdmlDataItem> Input { get; }

        IList<IGsdmlDataItem> Output { get; }

        IList<IGsdmlChannel> InputChannels { get; }

        IList<IGsdmlChannel> OutputChannels { get; }

        void AddInputRange(IList<IGsdmlDataItem> addedRange);

        void AddOutputRange(IList<IGsdmlDataItem> addedRange);

        void AddInputChannelsRange(IList<IGsdmlChannel> addedRange);

        void AddOutputChannelsRange(IList<IGsdmlChannel> addedRange);
    }
}
