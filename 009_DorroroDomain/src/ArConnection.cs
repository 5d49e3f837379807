namespace Dorroro.Domain
{
    using System;
    using System.Xml.Serialization;
    using Dorroro.Domain.Base;
    using Velteza.Scanner.Domain;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// An application relation a controller or supervisor holds with the device.
    /// </summary>
    [Serializable]
    public class ArConnection : NotifyPropertyChanged, IScannerArConnection
    {
        public ArConnection()
        {
            this.Uuid = string.Empty;
            this.InitiatorStationName = string.Empty;
        }

        public string Uuid { get; set; }

        public string InitiatorStationName { get; set; }

        /// <summary>
        /// The initiator's station name, or its UUID when the name is empty.
        /// </summary>
        [XmlIgnore]
        public string ReadableInitiatorStationName => string.IsNullOrEmpty(this.InitiatorStationName) ? this.Uuid : this.InitiatorStationName;

        public bool IsValid { get; set; }

        public ArTypes Type { get; set; }

        public bool IsCpuInRunState { get; set; }

        ushort IScannerArConnection.Type
        {
            get { return (ushort)this.Type; }
            set { this.Type = (ArTypes)value; }
        }
    }
}
