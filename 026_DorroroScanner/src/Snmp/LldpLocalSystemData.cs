using System.Collections.ObjectModel;

namespace Dorroro.Scanner.Snmp
{
    #region Using directives

    #endregion

    /// <summary>
    /// Local System Data (LLDP-MIB)
    /// </summary>
    public class LldpLocalSystemData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LldpLocalSystemData"/> class.
        /// </summary>
        public LldpLocalSystemData()
        {
            this.LocalPorts = new ObservableCollection<LldpLocPortTableEntry>();
            this.LocManAddrTable = new ObservableCollection<LldpLocManAddrTableEntry>();
            this.XPnoLocTable = new ObservableCollection<LldpXPnoLocTableEntry>();
        }

        /// <summary>
        /// Gets or sets the lldp loc chassis identifier subtype.
        /// </summary>
        /// <value>
        /// The lldp loc chassis identifier subtype.
        /// </value>
        public int LldpLocChassisIdSubtype { get; set; }

        /// <summary>
        /// Gets or sets the lldp loc chassis identifier.
        /// </summary>
        /// <value>
        /// The lldp loc chassis identifier.
        /// </value>
        public string LldpLocChassisId { get; set; }

        /// <summary>
        /// Gets the local ports.
        /// </summary>
        /// <value>
        /// The local ports.
        /// </value>
        public ObservableCollection<LldpLocPortTableEntry> LocalPorts { get; private set; }

        /// <summary>
        /// Gets the loc man addr table.
        /// </summary>
        /// <value>
        /// The loc man addr table.
        /// </value>
        public ObservableCollection<LldpLocManAddrTableEntry> LocManAddrTable { get; private set; }

        /// <summary>
        /// Gets the table of X_pno_loc objects.
        /// </summary>
        /// <value>
        /// The x pno loc table.
        /// </value>
        public ObservableCollection<LldpXPnoLocTableEntry> XPnoLocTable { get; private set; }
    }
}
