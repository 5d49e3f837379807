namespace Dorroro.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;
    using Velteza.PlatformDependent.Collections.SerializableCollections;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// One asset management block: where the asset sits, what it is, and the blocks below it.
    /// </summary>
    [Serializable]
    public class AmBlock : IScannerAmBlock
    {
        public AmBlock()
        {
            this.Blocks = new SerializableCollection<AmBlock>();
            this.Location = new AmLocation();
            this.DeviceIdentification = new AmDeviceIdentification();
        }

        SerializableCollection<AmBlock> Blocks { get; set; }

        [XmlIgnore]
        public IEnumerable<IScannerAmBlock> AmBlocks => this.Blocks.Cast<IScannerAmBlock>().ToList();

        AmLocation Location { get; set; }

        AmDeviceIdentification DeviceIdentification { get; set; }

        [XmlIgnore]
        public IScannerAmLocation AmLocation
        {
            get { return this.Location; }
            set { this.Location = value as AmLocation; }
        }

        [XmlIgnore]
        public IScannerAmDeviceIdentification AmDeviceIdentification
        {
            get { return this.DeviceIdentification; }
            set { this.DeviceIdentification = value as AmDeviceIdentification; }
        }

        public ushort AmTypeIdentification { get; set; }

        public string AmHardwareRevision { get; set; }

        public string AmSoftwareRevision { get; set; }

        public string ImAnnotation { get; set; }

        public string ImOrderId { get; set; }

        public string ImSerialNumber { get; set; }

        public string ImHardwareRevision { get; set; }

        public string ImSoftwareRevision { get; set; }

        public string ImUniqueIdentifier { get; set; }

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
