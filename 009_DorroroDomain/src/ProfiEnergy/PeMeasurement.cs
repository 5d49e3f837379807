/*
 * Holds two collections describing energy measurements: the IDs a device reports as supported and
 * the values measured. Both start empty, so neither is null unless a caller assigns null.
 */
namespace Dorroro.Domain.ProfiEnergy
{
    using Dorroro.Domain.Base;
    using Velteza.PlatformDependent.Collections.SerializableCollections;
    using Velteza.Scanner.Domain.Interfaces;
    using System;
    using System.Xml.Serialization;

    [Serializable]
    public class PeMeasurement : NotifyPropertyChanged, IPeMeasurement
    {
        private SerializableCollection<IPeMeasurementIdObject> supportedMeasurementIds;
        private SerializableCollection<IPeMeasurementValue> measurementValues;

        public PeMeasurement()
        {
            // Goes through the setters, so change notifications fire during construction as well.
            this.SupportedMeasurementIds = new SerializableCollection<IPeMeasurementIdObject>();
            this.MeasurementValues = new SerializableCollection<IPeMeasurementValue>();
        }

        /// <summary>
        /// Excluded from XML, so only MeasurementValues is written and read back; after
        /// deserialization this list is the empty one from the constructor.
        /// </summary>
        [XmlIgnore]
        public SerializableCollection<IPeMeasurementIdObject> SupportedMeasurementIds
        {
            get => this.supportedMeasurementIds;

            set
            {
                this.supportedMeasurementIds = value;
                this.OnPropertyChanged("SupportedMeasurementIds");
            }
        }

        public SerializableCollection<IPeMeasurementValue> MeasurementValues
        {
            get => this.measurementValues;

            set
            {
                this.measurementValues = value;
                this.OnPropertyChanged("MeasurementValues");
            }
        }
    }
}
