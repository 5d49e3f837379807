namespace Dorroro.Domain
{
    using System;
    using System.ComponentModel;

    using Dorroro.Domain.Interfaces;

    /// <summary>
    /// A neighbour seen on a port: its MAC, station name and port, as LLDP or the PDev data tell.
    /// </summary>
    [Serializable]
    public class RemotePoint : IRemotePoint
    {
        private string remoteMac = string.Empty;
        private string remoteNameOfStation = string.Empty;
        private string remotePortId = string.Empty;
        private int remChassisIdSubtype;
        private string connectionId = string.Empty;

        /// <summary>
        /// Not serialized, since subscribers need not be serializable and are not part of the data.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public string RemoteMAC
        {
            get { return this.remoteMac; }
            // Null becomes empty, so readers such as Port.HasNeighbor can use Length without a
            // null check.
            set { this.Set(ref this.remoteMac, value ?? string.Empty, nameof(this.RemoteMAC)); }
        }

        public string RemoteNameOfStation
        {
            get { return this.remoteNameOfStation; }
            set { this.Set(ref this.remoteNameOfStation, value ?? string.Empty, nameof(this.RemoteNameOfStation)); }
        }

        public string RemotePortID
        {
            get { return this.remotePortId; }
            set { this.Set(ref this.remotePortId, value ?? string.Empty, nameof(this.RemotePortID)); }
        }

        /// <summary>
        /// Says what the chassis ID is, see PortChassisIdSubtype.
        /// </summary>
        public int RemChassisIdSubtype
        {
            get { return this.remChassisIdSubtype; }
            set { this.Set(ref this.remChassisIdSubtype, value, nameof(this.RemChassisIdSubtype)); }
        }

        public string ConnectionId
        {
            get { return this.connectionId; }
            set { this.Set(ref this.connectionId, value ?? string.Empty, nameof(this.ConnectionId)); }
        }

        public void Reset()
        {
            this.RemoteMAC = string.Empty;
            this.RemoteNameOfStation = string.Empty;
            this.RemotePortID = string.Empty;
            // Resets to the Unknown subtype by name rather than to 0.
            this.RemChassisIdSubtype = (int)PortChassisIdSubtype.Unknown;
            this.ConnectionId = string.Empty;
        }

        /// <summary>
        /// Takes a neighbour over: its chassis ID (MAC), port ID and station name.
        /// </summary>
        public void Update(string chassisId, string portId, string portNos, int subtype)
        {
            this.RemoteMAC = chassisId;
            this.RemotePortID = portId;
            // The station name arrives as portNos. Null arguments become empty through the
            // setters.
            this.RemoteNameOfStation = portNos;
            this.RemChassisIdSubtype = subtype;
        }

        private void Set<T>(ref T field, T value, string propertyName)
        {
            // Equals(object, object) copes with null and compares strings by value, so assigning
            // the same value raises nothing.
            if (!Equals(field, value))
            {
                field = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
