/*
 * Holds a PEM status: the source and destination PeMode plus timing and energy figures, each
 * raising PropertyChanged when set. Setting SourceMode or DestinationMode stores the field, reruns
 * Classify and then notifies, so TopologyState is recomputed from the pair whenever either mode
 * changes. TopologyState is left out of XML; when XmlSerializer restores the two modes through
 * their setters, it is rebuilt once both are present. The explicit IScannerDevicePemStatus members
 * forward to the typed properties and cast IPeMode to PeMode.
 */
using System;
using System.Xml.Serialization;
using Dorroro.Domain.Base;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Domain.ProfiEnergy
{
    [Serializable]
    public class DevicePemStatus : NotifyPropertyChanged, IScannerDevicePemStatus
    {
        private PeStateEnum topologyState;

		private PeMode sourceMode;
        private PeMode destinationMode;
        private uint currentTimeToOperate;
        private uint currentTimeToDestination;
        private float modePowerConsumption;
        private float energyConsumptionToDestination;
        private float energyConsumptionToOperate;

		/// <summary>
		/// Has a public setter, but Classify overwrites it on the next mode change, so a value
		/// assigned directly lasts only until a mode is set while both modes are non-null.
		/// </summary>
		[XmlIgnore]
        public PeStateEnum TopologyState
		{
			get
			{
				return topologyState;
			}

			set
			{
				topologyState = value;

				OnPropertyChanged(nameof(TopologyState));
			}
		}

        public PeMode SourceMode
        {
            get
            {
                return sourceMode;
            }

            // Classify runs before this notification, so listeners see TopologyState change before
            // SourceMode; DestinationMode follows the same order.
            set
            {
				sourceMode = value;
				Classify ();
                OnPropertyChanged (nameof(SourceMode));
            }
        }

        IPeMode IScannerDevicePemStatus.SourceMode
        {
            get
            {
                return SourceMode;
            }

            // Hard cast: an IPeMode that is not a PeMode throws InvalidCastException, while null
            // passes through and makes Classify return early.
            set
            {
                SourceMode = (PeMode)value;
            }
        }

        public PeMode DestinationMode
        {
            get
            {
                return destinationMode;
            }

            set
            {
				destinationMode = value;
				Classify ();

				OnPropertyChanged(nameof(DestinationMode));
            }
        }

        IPeMode IScannerDevicePemStatus.DestinationMode
        {
            get
            {
                return DestinationMode;
            }

            set
            {
                DestinationMode = (PeMode)value;
            }
        }

        public uint CurrentTimeToOperate
        {
            get
            {
                return currentTimeToOperate;
            }

            set
            {
                currentTimeToOperate = value;
                OnPropertyChanged(nameof(CurrentTimeToOperate));
            }
        }

        public uint CurrentTimeToDestination
        {
            get
            {
                return currentTimeToDestination;
            }

            set
            {
                currentTimeToDestination = value;
                OnPropertyChanged(nameof(CurrentTimeToDestination));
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

        public float EnergyConsumptionToDestination
        {
            get
            {
                return energyConsumptionToDestination;
            }

            set
            {
                energyConsumptionToDestination = value;
                OnPropertyChanged(nameof(EnergyConsumptionToDestination));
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

		/// <summary>
		/// Rules are tried top to bottom and the first match wins, so reordering them changes
		/// results where conditions overlap. Example: a source that IsReadyToOperate and a
		/// destination that is only IsSavingEnergyMode, with a different Value, fail the first two
		/// rules and get StartEnergySaving at the third.
		/// </summary>
		private void Classify()
		{
			// While either mode is null, TopologyState keeps its previous value rather than
			// becoming Unclassified, so the first mode set after construction never changes it.
			if((sourceMode == null) || (destinationMode == null))
			{
				return;
			}

			if(sourceMode.IsReadyToOperate && destinationMode.IsReadyToOperate)
            {
                TopologyState = PeStateEnum.Stable;
                return;
            }

           if(sourceMode.IsSavingModeDisabled && destinationMode.IsSavingModeDisabled)
            {
				TopologyState = PeStateEnum.EnergySavingNoSupported;
				return;
            }

			if((sourceMode.IsSavingEnergyMode || sourceMode.IsReadyToOperate))
            {
                if (destinationMode.IsSavingEnergyMode && (sourceMode.Value != destinationMode.Value))
                {
					TopologyState = PeStateEnum.StartEnergySaving;
					return;
                }
            }

			// The same saving mode on both sides is EnergySavingSupported; two different saving
			// modes were already matched as StartEnergySaving by the check above.
			if(sourceMode.IsSavingEnergyMode && destinationMode.IsSavingEnergyMode && (sourceMode.Value == destinationMode.Value))
            {
                TopologyState = PeStateEnum.EnergySavingSupported;
                return;
            }

			if(sourceMode.IsSavingEnergyMode || sourceMode.IsSleepMode)
            {
                if (destinationMode.IsReadyToOperate)
                {
					TopologyState = PeStateEnum.StartEnergySaving;
					return;
                }
            }

            if(sourceMode.IsReadyToOperate && destinationMode.IsSleepMode)
            {
				TopologyState = PeStateEnum.StartEnergySaving;
				return;
            }

			if(sourceMode.IsSleepMode && destinationMode.IsSleepMode)
            {
				TopologyState = PeStateEnum.EnergySavingSleepMode;
				return;
            }

			if(sourceMode.IsSavingEnergyMode && destinationMode.IsSleepMode)
            {
				TopologyState = PeStateEnum.StartEnergySaving;
				return;
            }

            // Any other combination ends here, such as a source only in sleep mode with a
            // destination only in a saving mode.
            TopologyState = PeStateEnum.Unclassified;
		}
    }
}
