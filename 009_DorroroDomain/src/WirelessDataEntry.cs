/*
 * A single named wireless entry, identified by an OID, with an availability flag and a list of
 * values. Each property setter raises a change notification with the property's name. The value
 * list is also exposed as the scanner's interface type, and add/remove helpers ignore duplicates
 * and absent items.
 */
using Dorroro.Domain.Base;
using Dorroro.Domain.Interfaces;
using Velteza.Scanner.Domain.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace Dorroro.Domain
{
    public class WirelessDataEntry : NotifyPropertyChanged, IWirelessDataEntry, IScannerWirelessDataEntry
    {
        private string name;
        private string oid;
        private bool isAvailable;
        private IList<WirelessDataEntryValue> wirelessEntryValues;
        /// <summary>
        /// Starts with empty strings and an empty list, so Name, Oid and WirelessEntryValues are
        /// never null unless a caller sets them so. IsAvailable starts false.
        /// </summary>
        public WirelessDataEntry()
        {
            Name = string.Empty;
            Oid = string.Empty;
            WirelessEntryValues = new List<WirelessDataEntryValue>();
        }

        public string Name
        {
            get => this.name;
            set
            {
                this.name = value;
                // The string passed to OnPropertyChanged must match the property name for bound
                // listeners to react.
                this.OnPropertyChanged("Name");
            }
        }

        public string Oid
        {
            get => this.oid;
            set
            {
                this.oid = value;
                this.OnPropertyChanged("Oid");
            }
        }

        public bool IsAvailable
        {
            get => this.isAvailable;
            set
            {
                this.isAvailable = value;
                this.OnPropertyChanged("IsAvailable");
            }
        }

        /// <summary>
        /// Copies the values into a new list on each read, each cast to the scanner interface.
        /// </summary>
        public IEnumerable<IScannerWirelessDataEntryValue> ScannerWirelessEntryValues => WirelessEntryValues.Cast<IScannerWirelessDataEntryValue>().ToList();

        public IList<WirelessDataEntryValue> WirelessEntryValues
        {
            get => this.wirelessEntryValues;
            set
            {
                this.wirelessEntryValues = value;
                // Notifies only when the list itself is replaced; adding or removing items raises
                // nothing here.
                this.OnPropertyChanged("WirelessEntryValues");
            }
        }

        /// <summary>
        /// Skips a value already present. The cast throws InvalidCastException unless the argument
        /// is a WirelessDataEntryValue.
        /// </summary>
        public void AddWirelessEntryData(IScannerWirelessDataEntryValue wirelessData)
        {

            if (!WirelessEntryValues.Contains(wirelessData))
            {
                WirelessEntryValues.Add((WirelessDataEntryValue)wirelessData);
            }
        }

        /// <summary>
        /// Removes a value only when it is present.
        /// </summary>
        public void RemoveWirelessEntryData(IScannerWirelessDataEntryValue wirelessData)
        {
            if (WirelessEntryValues.Contains(wirelessData))
            {
                WirelessEntryValues.Remove((WirelessDataEntryValue)wirelessData);
            }
        }
    }
}
