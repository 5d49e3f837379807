/*
 * Describes one energy-saving mode as a set of observable parameters layered on the mode byte held
 * by PeMode: attribute flags, several durations as unsigned integers, and three power or energy
 * figures as floats. Each setter stores its value first and then raises a property-changed event
 * under the property's own name, so a handler that reads the property sees the new value. No
 * setter compares against the old value, so assigning the same value again still raises the event.
 * The XML attributes make a root-level instance serialize under the element name PeMode, while the
 * type itself is named PeEnergySavingMode in XML.
 */
namespace Dorroro.Domain.ProfiEnergy
{
    using Velteza.Scanner.Domain.Interfaces;
    using System;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("PeMode")]
    [XmlType("PeEnergySavingMode")]
    public class PeEnergySavingMode : PeMode, IPeEnergySavingMode, Interfaces.IPeEnergySavingMode
    {
        private byte modeAttributes;
        private uint timeMinPause;
        private uint timeToPause;
        private uint regularTimeToOperate;
        private uint timeMinLengthOfStay;
        private uint timeMaxLengthOfStay;
        private float modePowerConsumption;
        private float energyConsumptionToPause;
        private float energyConsumptionToOperate;

        /// <summary>
        /// Leaves every field at zero and the mode byte at its default; XmlSerializer needs this
        /// parameterless constructor to create instances.
        /// </summary>
        public PeEnergySavingMode()
        {
        }

        public PeEnergySavingMode(byte modeId)
            : base(modeId)
        {
        }

        /// <summary>
        /// Copies only the mode byte from an existing mode, so nothing else of the source is
        /// shared; a null argument throws before the base constructor runs.
        /// </summary>
        public PeEnergySavingMode(PeMode peMode)
            : base(peMode.Value)
        {
        }

        public byte ModeAttributes
        {
            get => this.modeAttributes;

            set
            {
                this.modeAttributes = value;
                this.OnPropertyChanged("ModeAttributes");
            }
        }

        public uint TimeMinPause
        {
            get => this.timeMinPause;

            set
            {
                this.timeMinPause = value;
                this.OnPropertyChanged("TimeMinPause");
            }
        }

        public uint TimeToPause
        {
            get => this.timeToPause;

            set
            {
                this.timeToPause = value;
                this.OnPropertyChanged("TimeToPause");
            }
        }

        public uint RegularTimeToOperate
        {
            get => this.regularTimeToOperate;

            set
            {
                this.regularTimeToOperate = value;
                this.OnPropertyChanged("RegularTimeToOperate");
            }
        }

        public uint TimeMinLengthOfStay
        {
            get => this.timeMinLengthOfStay;

            set
            {
                this.timeMinLengthOfStay = value;
                this.OnPropertyChanged("TimeMinLengthOfStay");
            }
        }

        public uint TimeMaxLengthOfStay
        {
            get => this.timeMaxLengthOfStay;

            set
            {
                this.timeMaxLengthOfStay = value;
                this.OnPropertyChanged("TimeMaxLengthOfStay");
            }
        }

        public float ModePowerConsumption
        {
            get => this.modePowerConsumption;

            set
            {
                this.modePowerConsumption = value;
                this.OnPropertyChanged("ModePowerConsumption");
            }
        }

        public float EnergyConsumptionToPause
        {
            get => this.energyConsumptionToPause;

            set
            {
                this.energyConsumptionToPause = value;
                this.OnPropertyChanged("EnergyConsumptionToPause");
            }
        }

        public float EnergyConsumptionToOperate
        {
            get => this.energyConsumptionToOperate;

            set
            {
                this.energyConsumptionToOperate = value;
                this.OnPropertyChanged("EnergyConsumptionToOperate");
            }
        }
    }
}
