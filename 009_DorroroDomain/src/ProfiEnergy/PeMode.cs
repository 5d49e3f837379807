/*
 * Wraps a single mode byte and classifies it into fixed ranges: 0 is power off, 1 to 31 are
 * energy-saving modes, 240 disables saving, 254 is sleep and 255 is ready to operate; every other
 * byte is unknown. ToString gives a localized label from resources, while Name gives a fixed
 * English label for XML. Setting Value raises no change event, unlike the setters of
 * PeEnergySavingMode.
 */
namespace Dorroro.Domain.ProfiEnergy
{
    using Dorroro.Domain.Properties;
    using Velteza.Scanner.Domain.Interfaces;
    using System;
    using System.Xml.Serialization;
    using Dorroro.Domain.Base;

    [Serializable]
    public class PeMode : NotifyPropertyChanged, IPeMode
    {
        public PeMode()
        {
        }

        public PeMode(byte value)
        {
            this.Value = value;
        }

        [XmlAttribute("Value")]
        public byte Value { get; set; }

        /// <summary>
        /// The discarding setter lets XmlSerializer treat Name as read-write; on reading, the label
        /// is simply recomputed from Value.
        /// </summary>
        [XmlAttribute("Name")]
        public string Name
        {
            get => this.ToXmlString();

            set
            {
                // noop, but needed for XML serialization
            }
        }

        [XmlIgnore]
        public bool IsPowerOff => this.Value == 0;

        [XmlIgnore]
        public bool IsSavingEnergyMode => (this.Value >= 1) && (this.Value <= 31);

        [XmlIgnore]
        public bool IsSavingModeDisabled => this.Value == 240;

        [XmlIgnore]
        public bool IsSleepMode => this.Value == 254;

        [XmlIgnore]
        public bool IsReadyToOperate => this.Value == 255;

        /// <summary>
        /// The checks follow the same order and ranges as ToXmlString; for example Value 5 falls
        /// into the saving range and formats the resource text with 5.
        /// </summary>
        public override string ToString()
        {
            if (this.IsPowerOff)
            {
                return Resources.Msg_DorroroDomain_ProfiEnergy_PeMode_PowerOff;
            }

            if (this.IsSavingEnergyMode)
            {
                return string.Format(Resources.Msg_DorroroDomain_ProfiEnergy_PeMode_EnergySavingMode, this.Value);
            }

            if (this.IsSavingModeDisabled)
            {
                return Resources.Msg_DorroroDomain_ProfiEnergy_PeMode_EnergySavingDisabled;
            }

            if (this.IsSleepMode)
            {
                return Resources.Msg_DorroroDomain_ProfiEnergy_PeMode_SleepMode;
            }

            if (this.IsReadyToOperate)
            {
                return Resources.Msg_DorroroDomain_ProfiEnergy_PeMode_ReadyToOperate;
            }

            return string.Format(Resources.Msg_DorroroDomain_ProfiEnergy_PeMode_UnknownMode, this.Value);
        }

        private string ToXmlString()
        {
            if (this.IsPowerOff)
            {
                return "Power Off";
            }

            if (this.IsSavingEnergyMode)
            {
                return $"Energy Saving {this.Value}";
            }

            if (this.IsSavingModeDisabled)
            {
                return "Energy Saving disabled";
            }

            if (this.IsSleepMode)
            {
                return "Sleep mode WOL";
            }

            if (this.IsReadyToOperate)
            {
                return "Ready to Operate";
            }

            // Bytes matching no range, such as 32, produce two-digit uppercase hex, giving Unknown
            // mode 0x20.
            return $"Unknown mode 0x{this.Value:X2}";
        }
    }
}
