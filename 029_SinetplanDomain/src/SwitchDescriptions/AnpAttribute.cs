/*
 * Holds one name/value pair, which XML serialization writes as the Name and Value attributes of an
 * Attribute element; each setter stores the value and then raises a change notification.
 */
using System;
using System.Xml.Serialization;
using Sinetplan.Domain.Common;

namespace Sinetplan.Domain.SwitchDescriptions {

    [Serializable]
    [XmlRoot(ElementName = "Attribute")]
    public class AnpAttribute : AnpBase {
        private string name;
        private string attributeValue;

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create instances.
        /// </summary>
        public AnpAttribute() {
        }

        [XmlAttribute(AttributeName = "Name")]
        public string Name {
            get => this.name;
            set {
                this.name = value;
                this.OnPropertyChanged(PropertyNameOf.Name);
            }
        }

        [XmlAttribute(AttributeName = "Value")]
        public string Value {
            get => this.attributeValue;
            set {
                this.attributeValue = value;
                this.OnPropertyChanged(nameof(this.Value));
            }
        }
    }
}
