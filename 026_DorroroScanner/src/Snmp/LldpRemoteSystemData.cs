/*
 * Holds one system's remote-side LLDP tables as three observable collections: neighbour ports,
 * remote management addresses and XPnoRem rows.
 */
using System.Collections.ObjectModel;

// ReSharper disable once CheckNamespace
namespace Dorroro.Scanner.Snmp
{
    public class LldpRemoteSystemData
    {
        /// <summary>
        /// All three collections are created here and have private setters, so callers change only
        /// their contents, and observers can track each addition and removal.
        /// </summary>
        public LldpRemoteSystemData()
        {
            this.RemotePorts = new ObservableCollection<LldpRemLocalPortTableEntry>();
            this.RemManAddrTable = new ObservableCollection<LldpRemManAddrTableEntry>();
            this.XPnoRemTable = new ObservableCollection<LldpXPnoRemTableEntry>();
        }

        public ObservableCollection<LldpRemLocalPortTableEntry> RemotePorts { get; private set; }
        public ObservableCollection<LldpRemManAddrTableEntry> RemManAddrTable { get; private set; }
        public ObservableCollection<LldpXPnoRemTableEntry> XPnoRemTable { get; private set; }
    }
}
