/*
 * Sleep-mode variant of PeMode that carries pause timing, length-of-stay limits, power and energy
 * figures, and the wake-up method and data. Every property stores its backing field and raises
 * PropertyChanged with its own name. None of them checks ranges or compares with the old value, so
 * assigning the same value still notifies. The class also implements IPeSleepMode and the domain
 * IPeEnergySavingMode, so the same object can be handled through either interface.
 */
using System;
using System.Xml.Serialization;
using Velteza.Scanner.Domain;
using PcapDotNet.Packets.PnioCm.ProfiEnergy.Enums;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Domain.ProfiEnergy
{
    /// <summary>
    /// When this is the root, the element is named PeMode; XmlType sets the type name XmlSerializer
    /// records for this class, for example as xsi:type where a PeMode is expected.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = nameof(PeMode))]
    [XmlType(TypeName = nameof(PeSleepMode))]
    public class PeSleepMode : PeMode, IPeSleepMode, Interfaces.IPeEnergySavingMode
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
        /// Typed with the enum from the PcapDotNet ProfiEnergy packet namespace, so the wake-up
        /// method keeps the packet layer's own type.
        /// </summary>
        private EWakeUpMethod wakeUpMethod;
        private byte[] wakeUpData;

        /// <summary>
        /// Every instance hands the fixed byte 0xFE to the PeMode constructor; the parameterless
        /// form is also what XmlSerializer needs to create instances.
        /// </summary>
        public PeSleepMode() : base((byte)0xFE)
        {
        }

        public byte ModeAttributes
        {
            get
            {
                return modeAttributes;
            }

            set
            {
                modeAttributes = value;

                OnPropertyChanged(nameof(ModeAttributes));
            }
        }

        public uint TimeMinPause
        {
            get
            {
                return timeMinPause;
            }

            set
            {
                timeMinPause = value;

                OnPropertyChanged(nameof(TimeMinPause));
            }
        }

        public uint TimeToPause
        {
            get
            {
                return timeToPause;
            }

            set
            {
                timeToPause = value;

                OnPropertyChanged(nameof(TimeToPause));
            }
        }

        public uint RegularTimeToOperate
        {
            get
            {
                return regularTimeToOperate;
            }

            set
            {
                regularTimeToOperate = value;

                OnPropertyChanged(nameof(RegularTimeToOperate));
            }
        }

        public uint TimeMinLengthOfStay
        {
            get
            {
                return timeMinLengthOfStay;
            }

            set
            {
                timeMinLengthOfStay = value;
                OnPropertyChanged(nameof(TimeMinLengthOfStay));
            }
        }

        /// <summary>
        /// Nothing checks that TimeMaxLengthOfStay is at least TimeMinLengthOfStay, and the two can
        /// be set in any order.
        /// </summary>
        public uint TimeMaxLengthOfStay
        {
            get
            {
                return timeMaxLengthOfStay;
            }

            set
            {
                timeMaxLengthOfStay = value;
                OnPropertyChanged(nameof(TimeMaxLengthOfStay));
            }
        }

        public float ModePowerConsumption
        {
            get
            {
                return modePowerConsumption;
            }

            set
            {
                modePowerConsumption = value;
                OnPropertyChanged(nameof(ModePowerConsumption));
            }
        }

        public float EnergyConsumptionToPause
        {
            get
            {
                return energyConsumptionToPause;
            }

            set
            {
                energyConsumptionToPause = value;
                OnPropertyChanged(nameof(EnergyConsumptionToPause));
            }
        }

        public float EnergyConsumptionToOperate
        {
            get
            {
                return energyConsumptionToOperate;
            }

            set
            {
                energyConsumptionToOperate = value;
                OnPropertyChanged(nameof(EnergyConsumptionToOperate));
            }
        }

        public EWakeUpMethod WakeUpMethod
        {
            get
            {
                return wakeUpMethod;
            }

            set
            {
                wakeUpMethod = value;

                OnPropertyChanged(nameof(WakeUpMethod));
            }
        }

        public byte[] WakeUpData
        {
            get
            {
                return wakeUpData;
            }

            // Stores the caller's array reference, not a copy, so later changes to its elements
            // raise no PropertyChanged.
            set
            {
                wakeUpData = value;

                OnPropertyChanged(nameof(WakeUpData));
            }
        }
    }
}
