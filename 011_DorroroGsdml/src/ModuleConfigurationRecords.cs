using System.Collections.ObjectModel;
using System.ComponentModel;
using System;

namespace Dorroro.Gsdml
{
    /// <summary>
    /// Configuration records of a module which are required for the configuration in the PROFINET framework.
    /// </summary>
    [Serializable]
    public class ModuleConfigurationRecords :INotifyPropertyChanged
    {
        /// <summary>
        /// Standard configuration records of the module which are all module specific records with their index.
        /// </summary>
        private ObservableCollection<ConfigurationRecord> records;

        /// <summary>
        /// Module index in slot configuration list above 10000.
        /// </summary>
        private int moduleIndex;

        /// <summary>
        /// Record 0xCC of a module which corresponds to the freezeMode and the writeOutputDataTimeout
        /// </summary>
        private FConfigurationRecord fRecord;

        /// <summary>
        /// Module ident number of the module.
        /// </summary>
        private string moduleIdentNumber;

        /// <summary>
        /// Module description which is required for the configuration in the PNIO Framework.
        /// </summary>
        private string moduleDescription;

        #region Access by xml attributes



        /// <summary>
        /// Assigning a new collection raises PropertyChanged for "Records". Adding to the existing
        /// collection raises only the collection's own events.
        /// </summary>
        public ObservableCollection<ConfigurationRecord> Records
        {
            get
            {
                return this.records;
            }

            set
            {
                // Every setter in this class raises PropertyChanged, even when the new value
                // equals the old one.
                this.records = value;
                this.OnPropertyChanged("Records");
            }
        }

        /// <summary>
        /// Gets or sets the fRecord.
        /// </summary>
        public FConfigurationRecord FRecord
        {
            get
            {
                return this.fRecord;
            }

            set
            {
                this.fRecord = value;
                this.OnPropertyChanged("FRecord");
            }
        }

        /// <summary>
        /// Gets or sets the module ident number.
        /// </summary>
        public string ModuleIdentNumber
        {
            get
            {
                return this.moduleIdentNumber;
            }

            set
            {
                this.moduleIdentNumber = value;
                this.OnPropertyChanged("ModuleIdentNumber");
            }
        }

        /// <summary>
        /// Gets or sets the module description.
        /// </summary>
        public string ModuleDescription
        {
            get
            {
                return this.moduleDescription;
            }

            set
            {
                this.moduleDescription = value;
                this.OnPropertyChanged("ModuleDescription");
            }
        }

        /// <summary>
        /// Gets or sets the module index.
        /// </summary>
        public int ModuleIndex
        {
            get
            {
                return this.moduleIndex;
            }

            set
            {
                this.moduleIndex = value;
                this.OnPropertyChanged("ModuleIndex");
            }
        }

        #endregion


        /// <summary>
        /// Initializes a new instance of the <see cref="ModuleConfigurationRecords"/> class.
        /// </summary>
        public ModuleConfigurationRecords()
        {
            // Goes through the setter, so PropertyChanged fires here, but no handler can be
            // attached yet.
            this.Records = new ObservableCollection<ConfigurationRecord>();
        }

        /// <summary>
        /// The event's backing field is excluded from binary serialization, so subscribers are not
        /// serialized along with the records.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event with this object as sender. Without subscribers nothing is called.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            var e = new PropertyChangedEventArgs(propertyName);
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, e);
            }
        }
    }
}
