/*
 * Stores the descriptive attributes of a plant project (supplier, plant designation, plant, hall,
 * factory, station and comments) as XML attributes of a ProjectInfo element. Each setter raises a
 * property-change notification, and the constructor fills every field with an empty string. Clone
 * makes a deep copy by writing the object through one shared XmlSerializer into memory and reading
 * it back, so the copy holds exactly what the serializer writes.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Sinetplan.Domain.Common;

namespace Sinetplan.Domain.Project
{
    [XmlRoot(ElementName = "ProjectInfo", DataType = "AnpProjectInfo"), Serializable]
    public class AnpProjectInfo : AnpBase
    {
        /// <summary>
        /// Setting every field to an empty string rather than leaving it null means XmlSerializer
        /// writes each attribute (as an empty value) instead of omitting it. Callers reading a
        /// freshly built instance never see null.
        /// </summary>
        public AnpProjectInfo()
        {
            SystemSupplier = string.Empty;
            PlantDesignation = string.Empty;
            Plant = string.Empty;
            Hall = string.Empty;
            Factory = string.Empty;
            Station = string.Empty;
            Comments = string.Empty;
        }

        [XmlAttribute(AttributeName = "SystemSupplier")]
        public string SystemSupplier
        {
            get => systemSupplier;
            set
            {
                systemSupplier = value;
                OnPropertyChanged(nameof(SystemSupplier));
            }
        }

        [XmlAttribute(AttributeName = "PlantDesignation")]
        public string PlantDesignation
        {
            get => plantDesignation;
            set
            {
                plantDesignation = value;
                OnPropertyChanged(nameof(PlantDesignation));
            }
        }

        [XmlAttribute(AttributeName = "Plant")]
        public string Plant
        {
            get => plant;
            set
            {
                plant = value;
                OnPropertyChanged(nameof(Plant));
            }
        }

        [XmlAttribute(AttributeName = "Hall")]
        public string Hall
        {
            get => hall;
            set
            {
                hall = value;
                OnPropertyChanged(nameof(Hall));
            }
        }

        [XmlAttribute(AttributeName = "Factory")]
        public string Factory
        {
            get => factory;
            set
            {
                factory = value;
                OnPropertyChanged(nameof(Factory));
            }
        }

        [XmlAttribute(AttributeName = "Station")]
        public string Station
        {
            get => station;
            set
            {
                station = value;
                OnPropertyChanged(nameof(Station));
            }
        }

        [XmlAttribute(AttributeName = "Comments")]
        public string Comments
        {
            get => comments;
            set
            {
                comments = value;
                OnPropertyChanged(nameof(Comments));
            }
        }

        /// <summary>
        /// Static so the serializer is built once per type rather than on every Clone call, since
        /// constructing an XmlSerializer is costly. Clone relies on it.
        /// </summary>
        private static XmlSerializer serializer = new XmlSerializer(typeof(AnpProjectInfo));

        private string systemSupplier;
        private string plantDesignation;
        private string plant;
        private string hall;
        private string factory;
        private string station;
        private string comments;

        /// <summary>
        /// Produces an independent copy by serializing and deserializing, so only members that
        /// XmlSerializer writes survive. On deserialization the parameterless constructor runs
        /// first and the setters then apply the stored values, raising change notifications on the
        /// new object only.
        /// </summary>
        public AnpProjectInfo Clone()
        {
            AnpProjectInfo clonedObject;
            using (var resultStream = new MemoryStream())
            {
                serializer.Serialize(resultStream, this);
                // The stream must be back at its start before Deserialize, or the reader would
                // begin at the end of the written XML and find nothing.
                resultStream.Position = 0;
                resultStream.Seek(0, SeekOrigin.Begin);
                clonedObject = (AnpProjectInfo)serializer.Deserialize(resultStream);
            }

            return clonedObject;
        }
    }
}
