namespace Dorroro.Domain
{
    using System;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// The slot and subslot where the I&amp;M records of a device are read.
    /// </summary>
    [Serializable]
    public class ImRecordConfiguration : IScannerImRecordConfiguration
    {
        public ushort SlotNumber { get; set; }

        public ushort SubslotNumber { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public ushort Slot
        {
            get { return this.SlotNumber; }
            set { this.SlotNumber = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public ushort Subslot
        {
            get { return this.SubslotNumber; }
            set { this.SubslotNumber = value; }
        }
    }
}
