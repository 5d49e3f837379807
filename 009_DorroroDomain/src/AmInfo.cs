namespace Dorroro.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;
    using Velteza.PlatformDependent.Collections.SerializableCollections;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// The asset management data of a device: its top asset blocks.
    /// </summary>
    [Serializable]
    public class AmInfo : IScannerAmInfo
    {
        public AmInfo()
        {
            this.Blocks = new SerializableCollection<AmBlock>();
        }

        SerializableCollection<AmBlock> Blocks { get; set; }

        [XmlIgnore]
        public IEnumerable<IScannerAmBlock> AmBlocks => this.Blocks.Cast<IScannerAmBlock>().ToList();

        public void AddAmBlock(IScannerAmBlock amBlock)
        {
            var block = amBlock as AmBlock;
            if (block != null && !this.Blocks.Contains(block))
            {
                this.Blocks.Add(block);
            }
        }

        public void RemoveAmBlock(IScannerAmBlock amBlock)
        {
            this.Blocks.Remove(amBlock as AmBlock);
        }
    }
}
