/*
 * Holds a device's wireless entries in a serializable collection with change notification. The
 * same entries are exposed both as domain entries and as the scanner's interface type.
 */
using Dorroro.Domain.Base;
using Dorroro.Domain.Interfaces;
using Velteza.PlatformDependent.Collections.SerializableCollections;
using Velteza.Scanner.Domain.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace Dorroro.Domain
{
    public class WirelessData : NotifyPropertyChanged, IWirelessData, IScannerWirelessData
    {
        /// <summary>
        /// Starts as an empty collection from the constructor; a caller may replace it through the
        /// setter.
        /// </summary>
        private SerializableCollection<IWirelessDataEntry> wirelessEntries;

        public WirelessData()
        {
            WirelessEntries = new SerializableCollection<IWirelessDataEntry>();
        }

        /// <summary>
        /// Builds a new list on each read, so callers get a snapshot rather than a live view.
        /// </summary>
        public IEnumerable<IScannerWirelessDataEntry> ScannerWirelessEntries => WirelessEntries.Cast<IScannerWirelessDataEntry>().ToList();

        public SerializableCollection<IWirelessDataEntry> WirelessEntries
        {
            get => this.wirelessEntries;
            // Raises the notification only when the whole collection is replaced, not when
            // AddWirelessData or RemoveWirelessData changes its items.
            set
            {
                this.wirelessEntries = value;
                this.OnPropertyChanged("WirelessEntries");
            }
        }

        /// <summary>
        /// Skips entries already present. The cast throws InvalidCastException for an entry that
        /// does not implement IWirelessDataEntry.
        /// </summary>
        public void AddWirelessData(IScannerWirelessDataEntry wirelessData)
        {

            if (!WirelessEntries.Contains(wirelessData))
            {
                WirelessEntries.Add((IWirelessDataEntry)wirelessData);
            }
        }

        /// <summary>
        /// Removes only an entry already present, so removing an absent entry does nothing.
        /// </summary>
        public void RemoveWirelessData(IScannerWirelessDataEntry wirelessData)
        {
            if (WirelessEntries.Contains(wirelessData))
            {
                WirelessEntries.Remove((IWirelessDataEntry)wirelessData);
            }
        }
    }
}
