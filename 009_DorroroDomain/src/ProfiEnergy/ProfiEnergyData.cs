/*
 * Aggregates a device's ProfiEnergy data: version, entity class, PEM status, supported modes,
 * service request ids, measurement, flags and error details. Each settable property raises
 * PropertyChanged. The explicit IScannerProfiEnergyData members expose the same objects under
 * interface types and cast back to the concrete types on set. XML output is shaped by XmlIgnore on
 * IsReading, ErrorMessage, the checked and no-saving flags, DefaultSavingTime and Error, and by
 * ShouldSerialize methods that drop empty collections and measurements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Dorroro.Domain.Base;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Domain.ProfiEnergy
{
    [Serializable]
    public class ProfiEnergyData : NotifyPropertyChanged, IScannerProfiEnergyData
    {
        private PeVersion version;
        private int peEntityClass;
        private string errorMessage;
        private DevicePemStatus pemStatus;
        private PeModes supportedModes;
        private ServiceRequestIds serviceRequestIds;
        private PeMeasurement measurement;
        private bool isProfiEnergySupported;
        private bool isProfiEnergyChecked;
        private bool isNoEnergySavingModeSupported;
        private uint defaultSavingTime;
        private int profiEnergySlot;

        /// <summary>
        /// The three collections start empty rather than null, so the Add, Insert and Clear helpers
        /// need no null check, while PemStatus and Version stay null until assigned.
        /// DefaultSavingTime starts at 300000 and, being XmlIgnore, returns to that value whenever
        /// XmlSerializer builds an instance.
        /// </summary>
        public ProfiEnergyData()
        {
            SupportedModes = new PeModes();
            ServiceRequestIds = new ServiceRequestIds();
            Measurement = new PeMeasurement();
            DefaultSavingTime = 300000;
        }

        [XmlIgnore]
        public bool IsReading { get; set; }

        public DevicePemStatus PemStatus
        {
            get
            {
                return pemStatus;
            }

            set
            {
                pemStatus = value;
                OnPropertyChanged(nameof(PemStatus));
            }
        }


        [XmlIgnore]
        IScannerDevicePemStatus IScannerProfiEnergyData.PemStatus
        {
            get
            {
                return PemStatus;
            }

            set
            {
                PemStatus = (DevicePemStatus)value;
            }
        }

        [XmlIgnore]
        public bool IsNoEnergySavingModeSupported
        {
            get
            {
                return isNoEnergySavingModeSupported;
            }

            set
            {
                isNoEnergySavingModeSupported = value;
                OnPropertyChanged(nameof(IsNoEnergySavingModeSupported));
            }
        }

        public int ProfiEnergySlot
        {
            get
            {
                return profiEnergySlot;
            }

            set
            {
                profiEnergySlot = value;
                OnPropertyChanged(nameof(ProfiEnergySlot));
            }
        }

        public int PeEntityClass
        {
            get
            {
                return peEntityClass;
            }

            set
            {
                peEntityClass = value;
                OnPropertyChanged(nameof(PeEntityClass));
            }
        }

        public PeVersion Version
        {
            get
            {
                return version;
            }

            set
            {
                version = value;
                OnPropertyChanged(nameof(Version));
            }
        }

        /// <summary>
        /// Returns the backing field directly; the setter goes through Version so PropertyChanged
        /// still fires, and a non-PeVersion value throws InvalidCastException.
        /// </summary>
        IScannerPeVersion IScannerProfiEnergyData.Version
        {
            get
            {
                return this.version;
            }

            set
            {
                this.Version = (PeVersion)value;
            }
        }

        [XmlIgnore]
        public string ErrorMessage
        {
            get
            {
                return errorMessage;
            }

            set
            {
                errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }
        
        [XmlElement("SupportedModes")]
        public PeModes SupportedModes
        {
            get
            {
                return supportedModes;
            }

            set
            {
                supportedModes = value;
                OnPropertyChanged(nameof(SupportedModes));
            }
        }

        /// <summary>
        /// The getter builds a new list on each call, so adding to or removing from that list
        /// leaves SupportedModes unchanged; use SupportedModeAdd and the other helpers instead. The
        /// setter casts, so only a PeModes instance is accepted.
        /// </summary>
        IList<IPeMode> IScannerProfiEnergyData.SupportedModes
        {
            get
            {
                return this.SupportedModes.Cast<IPeMode>().ToList();
            }

            set
            {
                this.SupportedModes = (PeModes)value;
            }
        }

        /// <summary>
        /// Follows the XmlSerializer ShouldSerialize naming convention: SupportedModes is written
        /// only when it exists and holds at least one mode.
        /// </summary>
        public bool ShouldSerializeSupportedModes()
        {
            return (this.SupportedModes != null) && this.SupportedModes.Any();
        }

        /// <summary>
        /// The as cast turns an IPeMode that is not a PeMode into null, and that null is what
        /// reaches Add; AddServiceRequestId instead uses a hard cast and throws.
        /// </summary>
        public void SupportedModeAdd(IPeMode mode)
        {
            SupportedModes.Add(mode as PeMode);
        }

        public void SupportedModesClear()
        {
            SupportedModes.Clear();
        }

        public void SupportedModesRemoveAt(int index)
        {
            SupportedModes.RemoveAt(index);
        }

        public void SupportedModesInsert(int index, IPeMode mode)
        {
            SupportedModes.Insert(index, mode as PeMode);
        }

        public ServiceRequestIds ServiceRequestIds
        {
            get
            {
                return serviceRequestIds;
            }

            set
            {
                serviceRequestIds = value;
                OnPropertyChanged(nameof(ServiceRequestIds));
            }
        }

        IList<IScannerPeServiceRequestId> IScannerProfiEnergyData.ServiceRequestIds
        {
            get
            {
                return this.ServiceRequestIds.Cast<IScannerPeServiceRequestId>().ToList();
            }

            set
            {
                this.ServiceRequestIds = (ServiceRequestIds)value;
            }
        }

        public void AddServiceRequestId(IScannerPeServiceRequestId serviceRequestId)
        {
            this.ServiceRequestIds.Add((PeServiceRequestId)serviceRequestId);
        }

        /// <summary>
        /// Same rule as for SupportedModes: a null or empty ServiceRequestIds collection is omitted
        /// from the XML.
        /// </summary>
        public bool ShouldSerializeServiceRequestIds()
        {
            return (this.ServiceRequestIds != null) && this.ServiceRequestIds.Any();
        }

        public PeMeasurement Measurement
        {
            get
            {
                return measurement;
            }

            set
            {
                measurement = value;
                OnPropertyChanged(nameof(Measurement));
            }
        }

        IPeMeasurement IScannerProfiEnergyData.Measurement
        {
            get
            {
                return Measurement;
            }
            set
            {
                Measurement = (PeMeasurement)value;
            }
        }

        /// <summary>
        /// Tests the inner SupportedMeasurementIds list, not Measurement itself, so a measurement
        /// that lists no supported ids is left out of XML; the null-conditional covers a null
        /// Measurement.
        /// </summary>
        public bool ShouldSerializeMeasurement()
        {
            return (Measurement?.SupportedMeasurementIds != null) && Measurement.SupportedMeasurementIds.Any();
        }

        /// <summary>
        /// Written to XML, unlike IsProfiEnergyChecked, so a loaded instance keeps
        /// IsProfiEnergySupported but has IsProfiEnergyChecked reset to false.
        /// </summary>
        public bool IsProfiEnergySupported
        {
            get
            {
                return isProfiEnergySupported;
            }

            set
            {
                isProfiEnergySupported = value;
                OnPropertyChanged(nameof(IsProfiEnergySupported));
            }
        }

        [XmlIgnore]
        public bool IsProfiEnergyChecked
        {
            get
            {
                return isProfiEnergyChecked;
            }

            set
            {
                isProfiEnergyChecked = value;
                OnPropertyChanged(nameof(IsProfiEnergyChecked));
            }
        }

        [XmlIgnore]
        public uint DefaultSavingTime
        {
            get
            {
                return this.defaultSavingTime;
            }

            set
            {
                this.defaultSavingTime = value;
                OnPropertyChanged(nameof(DefaultSavingTime));
            }
        }

        /// <summary>
        /// A plain auto-property like IsReading, so unlike the other members, assigning it raises
        /// no PropertyChanged.
        /// </summary>
        [XmlIgnore]
        public ProfiEnergyError Error { get; set; }
    }
}
