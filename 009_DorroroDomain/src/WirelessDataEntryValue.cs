/*
 * One value read for a wireless entry: its OID, the OID's end part, the raw value and a
 * translation. Each setter raises a change notification under the property's public name.
 */
using Dorroro.Domain.Base;
using Dorroro.Domain.Interfaces;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Domain
{
    public class WirelessDataEntryValue : NotifyPropertyChanged, IWirelessDataEntryValue, IScannerWirelessDataEntryValue
    {
        private string oid;
        private string oidValue;
        private string oidEnd;
        private string translation;
        /// <summary>
        /// Sets every field to an empty string through the setters, so none is null and each
        /// setter's notification fires once during construction.
        /// </summary>
        public WirelessDataEntryValue()
        {
            Oid = string.Empty;
            Value = string.Empty;
            OidEnd = string.Empty;
            Translation = string.Empty;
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

        public string OidEnd
        {
            get => this.oidEnd;
            set
            {
                this.oidEnd = value;
                this.OnPropertyChanged("OidEnd");
            }
        }

        /// <summary>
        /// Stored in the oidValue field but announced as "Value", the public property name
        /// listeners bind to.
        /// </summary>
        public string Value
        {
            get => this.oidValue;
            set
            {
                this.oidValue = value;
                this.OnPropertyChanged("Value");
            }
        }

        public string Translation
        {
            get => this.translation;
            set
            {
                this.translation = value;
                this.OnPropertyChanged("Translation");
            }
        }
    }
}
