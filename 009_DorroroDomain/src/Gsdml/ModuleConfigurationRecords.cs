/*
 * Keeps one module's configuration records together with an optional F record, an ident number, a
 * description and an index. Every property setter stores the value and then raises PropertyChanged
 * with that property's name. The interface members accept only the concrete record types and
 * quietly ignore other implementations. The constructor creates an empty collection, so AddRecord
 * works at once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

using Velteza.Gsdml.Domain.Interfaces;


namespace Dorroro.Domain.Gsdml {
    [Serializable]
    public class ModuleConfigurationRecords : IGsdmlModuleConfigurationRecords, INotifyPropertyChanged {
        private ObservableCollection<ConfigurationRecord> records;
        public ObservableCollection<ConfigurationRecord> Records {
            get { return records; }
            set {
                records = value;
                // Assigning a new collection raises a change for Records only; handlers on the old
                // collection's own events stay with that old object.
                OnPropertyChanged("Records");
            }
        }

        private int moduleIndex;

        private FConfigurationRecord fRecord;
        public FConfigurationRecord FRecord {
            get { return fRecord; }
            set {
                fRecord = value;
                OnPropertyChanged("FRecord");
            }
        }

        private string moduleIdentNumber;
        public string ModuleIdentNumber {
            get { return moduleIdentNumber; }
            set {
                moduleIdentNumber = value;
                OnPropertyChanged("ModuleIdentNumber");
            }
        }

        private string moduleDescription;
        public string ModuleDescription {
            get { return moduleDescription; }
            set {
                moduleDescription = value;
                OnPropertyChanged("ModuleDescription");
            }
        }

        public int ModuleIndex {
            get { return moduleIndex; }
            set {
                moduleIndex = value;
                OnPropertyChanged("ModuleIndex");
            }
        }

        IList<IGsdmlModuleConfigurationRecord> IGsdmlModuleConfigurationRecords.Records {
            // Builds a new list on each call, so adding to or removing from the result never
            // changes Records; use AddRecord instead.
            get { return Records.Cast<IGsdmlModuleConfigurationRecord>().ToList(); }
        }

        IGsdmlModuleFConfigurationRecord IGsdmlModuleConfigurationRecords.FRecord {
            get { return FRecord; }
            set {
                // Null or another implementation of the interface leaves FRecord unchanged, so
                // this setter can never clear it.
                FConfigurationRecord fRecord = value as FConfigurationRecord;
                if (fRecord != null) {
                    FRecord = fRecord;
                }
            }
        }

        public void AddRecord(IGsdmlModuleConfigurationRecord record) {
            ConfigurationRecord cRecord = record as ConfigurationRecord;
            if (cRecord == null) {
                return;
            }
            // Contains compares with the record's Equals, so an equal record is skipped without
            // any signal.
            if (!Records.Contains(cRecord)) {
                Records.Add(cRecord);
            }
        }

        public ModuleConfigurationRecords() {
            Records = new ObservableCollection<ConfigurationRecord>();
        }

        /// <summary>
        /// Handlers are left out of serialization, so a deserialized object starts with no
        /// subscribers.
        /// </summary>
        [field: NonSerialized] 
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName) {
            var e = new System.ComponentModel.PropertyChangedEventArgs(propertyName);
            if (PropertyChanged != null) {
                PropertyChanged(this, e);
            }
        }
    }
}
