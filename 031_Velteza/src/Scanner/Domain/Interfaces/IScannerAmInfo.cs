namespace Velteza.Scanner.Domain.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// The asset management data of a device: a tree of blocks.
    /// </summary>
    public interface IScannerAmInfo
    {
        IEnumerable<IScannerAmBlock> AmBlocks { get; }

        void AddAmBlock(IScannerAmBlock amBlock);

        void RemoveAmBlock(IScannerAmBlock amBlock);
    }
}
