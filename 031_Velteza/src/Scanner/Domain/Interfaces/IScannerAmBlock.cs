namespace Velteza.Scanner.Domain.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// One asset management block with its location and identification.
    /// </summary>
    public interface IScannerAmBlock
    {
        /// <summary>
        /// Blocks can nest: each block holds its own child blocks, which are added and removed one
        /// at a time.
        /// </summary>
        IEnumerable<IScannerAmBlock> AmBlocks { get; }

        void AddAmBlock(IScannerAmBlock amBlock);

        void RemoveAmBlock(IScannerAmBlock amBlock);

        IScannerAmLocation AmLocation { get; set; }

        IScannerAmDeviceIdentification AmDeviceIdentification { get; set; }

        ushort AmTypeIdentification { get; set; }

        string AmHardwareRevision { get; set; }

        string AmSoftwareRevision { get; set; }

        string ImAnnotation { get; set; }

        string ImOrderId { get; set; }

        string ImSerialNumber { get; set; }

        string ImHardwareRevision { get; set; }

        string ImSoftwareRevision { get; set; }

        string ImUniqueIdentifier { get; set; }
    }
}
