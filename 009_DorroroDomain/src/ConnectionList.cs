/*
 * Keeps an undirected set of connections between ports and notifies listeners through
 * CollectionChanged whenever single connections are added or removed. Add, AddRange and the
 * removal methods all go through Contains, which treats A–B and B–A as the same link.
 * GetMultiPorts scans every endpoint to find ports that appear more than once, then rebuilds a
 * cache of the connections touching them; GetMultiPortNeighbors reads only that cache, so it must
 * be preceded by GetMultiPorts or IdentifyMultiPortConnections. ReplaceConnections and
 * RemoveUnrealSwitch rewire links around a source port. All state is guarded by one lock object.
 */
using Velteza.PlatformDependent.Collections.SerializableCollections;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Dorroro.Domain
{
    [Serializable]
    public class ConnectionList : IEnumerable<Connection>, INotifyCollectionChanged
    {
        #region Instance Attributes

        /// <summary>
        /// Main store; every other collection here is derived from it or filled alongside it.
        /// </summary>
        private readonly SerializableCollection<Connection> connections;
        /// <summary>
        /// Cache rebuilt by IdentifyMultiPortConnections and read by GetMultiPortNeighbors.
        /// </summary>
        private readonly List<Connection> multiPortConnections;
        /// <summary>
        /// Only ReplaceConnections adds here; nothing in this class removes entries.
        /// </summary>
        private readonly List<Connection> switchConnections;
        /// <summary>
        /// Scratch lists reused by each GetMultiPorts call. Calls clear them first, so results from
        /// an earlier call are overwritten.
        /// </summary>
        private readonly List<IPort> allPorts = new List<IPort>();
        private readonly List<IPort> multiPorts = new List<IPort>();
        /// <summary>
        /// C# lock is re-entrant on the same thread, so methods such as Add can call Contains
        /// without deadlocking.
        /// </summary>
        private object connectionListLock = new Object();

        #endregion

        #region Instance Properties

        /// <summary>
        /// Exposes the live collection without taking the lock.
        /// </summary>
        public IEnumerable<Connection> Connections => connections;
        public IList<Connection> SwitchConnections => switchConnections;

        #endregion

        #region Constructors
        public ConnectionList()
        {
            connections = new SerializableCollection<Connection>();
            multiPortConnections = new List<Connection>();
            switchConnections = new List<Connection>();
        }
        #endregion

        #region Instance Methods
        /// <summary>
        /// Returns false for null or for a link already present in either direction. Null is
        /// checked first because Contains dereferences its argument.
        /// </summary>
        public bool Add(Connection connection)
        {
            lock (connectionListLock)
            {
                var addedConnection = false;

                if (connection != null && !Contains(connection))
                {
                    connections.Add(connection);
                    addedConnection = true;

                    // Handlers run while the lock is still held.
                    OnConnectionAdded(connection);
                }
                return addedConnection;
            }
        }

        public void AddRange(IEnumerable<Connection> addedConnections)
        {
            lock (connectionListLock)
            {
                // Copies the input first, so an enumerable that reads from this list is not
                // enumerated while Add changes it.
                foreach (var connection in addedConnections.ToList())
                {
                    Add(connection);
                }
            }
        }

        public bool Contains(Connection connection)
        {
            lock (connectionListLock)
            {
                // Ports are compared with ==, which on interface-typed values compares references.
                // A–B matches an existing B–A.
                return connections.Any(c => (c.PortA == connection.PortA && c.PortB == connection.PortB) ||
                                            (c.PortB == connection.PortA && c.PortA == connection.PortB));
            }
        }

        /// <summary>
        /// An empty input returns true. Returns false at the first connection that is missing.
        /// </summary>
        public bool ContainsRange(IEnumerable< Connection> connectionList)
        {
            lock (connectionListLock)
            {

                foreach (var c in connectionList)
                {
                    if (!Contains(c))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Empties only the main store. No CollectionChanged event is raised, and SwitchConnections
        /// and the multi-port cache keep their entries.
        /// </summary>
        public void Clear()
        {
            lock (connectionListLock)
            {
                connections.Clear();
            }
        }

        /// <summary>
        /// Returns the internal multiPorts list itself, so a later call changes the contents the
        /// caller holds. Example: for A–B and A–C, the endpoints are visited as A, B, A, C. The
        /// second A makes A a multiport and adds its neighbors B and C, giving [A, B, C].
        /// </summary>
        public IEnumerable<IPort> GetMultiPorts()
        {
            lock (connectionListLock)
            {
                allPorts.Clear();
                multiPorts.Clear();
                foreach (var connection in connections)
                {
                    DetectMultiports(connection.PortA);
                    DetectMultiports(connection.PortB);
                }
                IdentifyMultiPortConnections(multiPorts);
                return multiPorts;
            }           
        }

        /// <summary>
        /// The first sighting of a port only records it. A second sighting marks it, along with all
        /// of its current neighbors, as multiports.
        /// </summary>
        private void DetectMultiports(IPort potentialMultiport)
        {
            lock (connectionListLock)
            {
                if (!allPorts.Contains(potentialMultiport))
                {
                    allPorts.Add(potentialMultiport);
                    return;
                }

                if (!multiPorts.Contains(potentialMultiport))
                {
                    multiPorts.Add(potentialMultiport);
                }

                var neighbors = GetNeighbors(potentialMultiport);
                foreach (var port in neighbors)
                {
                    if (!multiPorts.Contains(port))
                    {
                        multiPorts.Add(port);
                    }
                }
            }
        }

        /// <summary>
        /// Returns one entry per connection touching the port, in store order. The connection's
        /// GetNeighborPort decides which end is returned.
        /// </summary>
        public IEnumerable<IPort> GetNeighbors(IPort port)
        {
            lock (connectionListLock)
            {
                var neighbors = new List<IPort> ();

                foreach (var connection in connections)
                {
                    if (connection.ContainsPort(port))
                    {
                        neighbors.Add(connection.GetNeighborPort(port));
                    }
                }
                return neighbors;
            }
        }

        /// <summary>
        /// Relies on the cache from IdentifyMultiPortConnections. A connection between two listed
        /// ports is cached once per port, so the same neighbor can appear twice.
        /// </summary>
        public IEnumerable<IPort> GetMultiPortNeighbors(IPort port)
        {
            lock (connectionListLock)
            {
                var neighbors = new List<IPort>();
                foreach (var connection in multiPortConnections)
                {
                    if (connection.ContainsPort(port))
                    {
                        neighbors.Add(connection.GetNeighborPort(port));
                    }
                }
                return neighbors;
            }
        }

        /// <summary>
        /// Walks every connection for each port. A connection is added once for each listed port it
        /// contains.
        /// </summary>
        public void IdentifyMultiPortConnections(IList<IPort> ports)
        {
            lock (connectionListLock)
            {
                multiPortConnections.Clear();
                foreach (var port in ports)
                {
                    foreach (var connection in connections)
                    {
                        if (connection.ContainsPort(port))
                        {
                            multiPortConnections.Add(connection);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Detaches every link on srcPort, simaticPort or the first port of dorroroPC. Then it
        /// links srcPort directly to that PC port. First throws if the PC has no ports.
        /// </summary>
        public void RemoveUnrealSwitch(IDevice srcDevice, IPort srcPort, IPort simaticPort, IDevice dorroroPC)
        {
            lock (connectionListLock)
            {
                var portlessConn = new List<Connection>();
                // Matches are collected before removal so the store is not changed while it is
                // enumerated.
                foreach (var conn in Connections)
                {
                    if (conn.ContainsPort(srcPort) || conn.ContainsPort(simaticPort) || conn.ContainsPort(dorroroPC.PortList.First()))
                    {
                        portlessConn.Add(conn);
                    }
                }
                foreach (var conn in portlessConn)
                {
                    connections.Remove(conn);
                    OnConnectionRemoved(conn);
                }
                // An ArgumentNullException from the Connection constructor leaves the removals in
                // place and adds nothing.
                try
                {
                    var pcConn = new Connection(srcDevice, dorroroPC, srcPort, dorroroPC.PortList.FirstOrDefault());
                    Add(pcConn);
                }
                catch (ArgumentNullException)
                {
                    return;
                }
            }
        }


        /// <summary>
        /// Does nothing unless both srcDevice and srcPort are non-null. Example: with S:p–X:q
        /// stored and N:r passed in, S:p–N:r is added and S:p–X:q is removed.
        /// </summary>
        public void ReplaceConnections(IDevice srcDevice, IPort srcPort, IDevice newNeighborDevice, IPort newNeighborPort)
        {
            lock (connectionListLock)
            {
                var allOldConnections = new List<Connection>();
                var allNeighborConnections = new List<Connection>();
                if (srcDevice != null && srcPort != null)
                {
                    foreach (var source in Connections)
                    {
                        // Links on srcPort to a device with the new neighbor's DeviceID are kept.
                        // newNeighborDevice is dereferenced here whenever a link contains srcPort.
                        if (source.ContainsPort(srcPort) && source.DeviceB.DeviceID != newNeighborDevice.DeviceID && source.DeviceA.DeviceID != newNeighborDevice.DeviceID)
                        {
                            allOldConnections.Add(source);
                        }
                        // Matches the neighbor only as DeviceB, compared by reference.
                        if (source.DeviceB == newNeighborDevice)
                        {
                            allNeighborConnections.Add(source);
                        }
                    }

                    // The new link is skipped if the neighbor port is already wired through a
                    // DeviceB-side connection, or if srcDevice has the Missing flag.
                    if (!allNeighborConnections.Any(p => p.ContainsPort(newNeighborPort)) && !srcDevice.RunState.HasFlag(DeviceTopologyState.Missing))
                    {
                        try
                        {
                            var newConnection = new Connection(srcDevice, newNeighborDevice, srcPort, newNeighborPort);
                            // Recorded in SwitchConnections before Add, so it stays there even
                            // when Add rejects it as a duplicate.
                            SwitchConnections.Add(newConnection);
                            Add(newConnection);
                        }
                        catch (ArgumentNullException)
                        {
                        }
                    }

                    // Old links are removed after the new one is added, each raising its own
                    // Remove event.
                    foreach (var oldConnection in allOldConnections)
                    {
                        connections.Remove(oldConnection);
                        OnConnectionRemoved(oldConnection);
                    }
                }
            }
        }

        public void RemoveConnections(IPort port)
        {
            lock (connectionListLock)
            {
                if (port == null)
                {
                    return;
                }

                // ToList takes a snapshot so removals do not disturb the query. Null entries are
                // skipped.
                var portConnections = connections.Where(c => c != null && c.ContainsPort(port)).ToList();
                foreach (var connection in portConnections)
                {
                    connections.Remove(connection);
                    OnConnectionRemoved(connection);
                }
            }
        }
        /// <summary>
        /// The lock covers only getting the enumerator, not the iteration.
        /// </summary>
        public IEnumerator<Connection> GetEnumerator()
        {
            lock (connectionListLock)
            {
                return connections.GetEnumerator();
            }
        }

        /// <summary>
        /// A copy taken under the lock, which callers can iterate while the list changes.
        /// </summary>
        public IList<Connection> ToList()
        {
            lock (connectionListLock)
            {
                return connections.ToList();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            lock (connectionListLock)
            {
                return connections.GetEnumerator();
            }
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Each event carries exactly one connection.
        /// </summary>
        private void OnConnectionRemoved(Connection removedConnections)
        {
            var connectionEventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedConnections);
            CollectionChanged?.Invoke(this, connectionEventArgs);
        }

        private void OnConnectionAdded(Connection addedConnection)
        {
            var connectionEventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, addedConnection);
            CollectionChanged?.Invoke(this, connectionEventArgs);
        }
        #endregion
    }
}
