/*
 * Holds a network as one topology of devices and connections plus one set of flows, and passes add
 * and remove calls through to them. A device marked as grouped carries its own nested network,
 * reached through device.Group.Network. The GetAll methods walk these nested networks
 * breadth-first, using a List as the queue with First and Remove. They collect devices,
 * connections, groups or flows from every level, while GetGroups and GetAllVisibleFlows look only
 * one level down. Clear detaches the members of this network's own lists before emptying them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Dorroro.Domain;
using Dorroro.Utilities.SerializableCollections;
using Sinetplan.Domain.Common;
using Sinetplan.Domain.Interfaces;

namespace Sinetplan.Domain.Network
{
    [Serializable]
    [XmlRoot(ElementName = "Network")]
    public class AnpNetwork : AnpBase
    {

        private AnpTopology topology;
        private AnpFlows flows;

        /// <summary>
        /// Both parts are created up front, so the delegating methods can call into them without a
        /// null check.
        /// </summary>
        public AnpNetwork()
        {
            this.Topology = new AnpTopology();
            this.Flows = new AnpFlows();
        }

        public AnpTopology Topology
        {
            get { return topology; }
            set
            {
                topology = value;
                OnPropertyChanged("Topology");
            }
        }

        public AnpFlows Flows
        {
            get { return flows; }
            set
            {
                flows = value;
                OnPropertyChanged("Flows");
            }
        }

        public void LoadConnections()
        {
            this.Topology.LoadConnections();
        }

        public void AddDevices(IList<IAnpDevice> addedDevices)
        {
            foreach (IAnpDevice device in addedDevices)
            {
                this.AddDevice(device);
            }
        }

        public void AddDevice(IAnpDevice device)
        {
            this.Topology.AddDevice(device);
        }

        public void RemoveDevice(IAnpDevice device)
        {
            this.Topology.RemoveDevice(device);
        }

        public void AddConnections(IList<IAnpConnection> connections)
        {
            foreach (IAnpConnection connection in connections)
            {
                this.AddConnection(connection);
            }
        }

        public void AddConnection(IAnpConnection connection)
        {
            this.Topology.AddConnection(connection);
        }

        public void RemoveConnection(IAnpConnection connection)
        {
            this.Topology.RemoveConnection(connection);
        }

        public void AddFlows(IList<IAnpFlow> addedFlows)
        {
            foreach (IAnpFlow flow in addedFlows)
            {
                this.AddFlow(flow);
            }
        }

        public void AddFlow(IAnpFlow addedFlow)
        {
            this.Flows.AddFlow(addedFlow);
        }

        public void RemoveFlow(IAnpFlow removedFlow)
        {
            this.Flows.RemoveFlow(removedFlow);
        }

        /// <summary>
        /// Grouped devices are expanded into their inner topology. With groupsIncluded false, only
        /// ungrouped devices are returned. For example, a top level with A and a group G that holds
        /// B and C gives A, B, C, or A, G, B, C when groups are included.
        /// </summary>
        public SerializableCollection<IAnpDevice> GetAllDevices(bool groupsIncluded = false) {
            SerializableCollection<IAnpDevice> allDevices = new SerializableCollection<IAnpDevice>();
            var queue = new List<AnpTopology>();
            queue.Add(this.Topology);
            while (queue.Any()) {
                AnpTopology currentTopology = queue.First();
                queue.Remove(currentTopology);
                foreach (IAnpDevice device in currentTopology.Devices) {
                    if (!device.IsGrouped) {
                        allDevices.Add(device);
                    }
                    else {
                        if (groupsIncluded) {
                            allDevices.Add(device);
                        }
                        queue.Add(device.Group.Network.Topology);
                    }
                }
            }
            return allDevices;
        }

		public SerializableCollection<IAnpConnection> GetAllConnections() {
			SerializableCollection<IAnpConnection> allConnections = new SerializableCollection<IAnpConnection>();
			var queue = new List<AnpTopology>();
			// Records processed topologies so that one nested topology reached through several
			// grouped devices is collected only once.
			var visitedTopo = new List<AnpTopology>();
			queue.Add(this.Topology);
			visitedTopo.Add(this.Topology);
			while (queue.Any()) {
				AnpTopology currentTopology = queue.First();
				queue.Remove(currentTopology);
				visitedTopo.Add(currentTopology);
				foreach (IAnpConnection connection in currentTopology.Connections)
				{
					allConnections.Add(connection);
				}
				foreach (IAnpDevice device in currentTopology.Devices) {
					if( device.IsGrouped ) {
						var group = device.Group.Network.Topology;
						// Checking both the visited list and the queue keeps a topology from being
						// queued twice before it is processed.
						if( !visitedTopo.Contains( group ) && !queue.Contains( group ) ) {
							queue.Add( device.Group.Network.Topology );
						}
					}
				}
			}
			return allConnections;
		}

        /// <summary>
        /// Returns grouped devices at every nesting depth, in breadth-first order. GetGroups,
        /// below, returns only the top-level ones.
        /// </summary>
        public SerializableCollection<IAnpDevice> GetAllGroups() {
            SerializableCollection<IAnpDevice> allDevices = new SerializableCollection<IAnpDevice>();
            var queue = new List<AnpTopology>();
            queue.Add(this.Topology);
            while (queue.Any()) {
                AnpTopology currentTopology = queue.First();
                queue.Remove(currentTopology);
                foreach (IAnpDevice device in currentTopology.Devices) {
                    if (device.IsGrouped) {
                        allDevices.Add(device);
                        queue.Add(device.Group.Network.Topology);
                    }
                }
            }
            return allDevices;
        }

        public SerializableCollection<IAnpDevice> GetGroups() {
            SerializableCollection<IAnpDevice> groups = new SerializableCollection<IAnpDevice>();
            foreach (IAnpDevice device in this.Topology.Devices) {
                if (device.IsGrouped) {
                    groups.Add(device);
                }
            }
            return groups;
        }

		/// <summary>
		/// Returns all flows including the flows of the sub networks (iteratively)!
		/// </summary>
		/// <returns></returns>
		public SerializableCollection<IAnpFlow> GetAllFlows() {
			var queue = new List<AnpNetwork>();
			// The set keeps a flow that appears in several levels' lists only once. Enumeration
			// order of the HashSet, and so of the result, is not defined.
			var foundFlows = new HashSet<IAnpFlow>();
			queue.Add( this );
			while( queue.Any() ) {
				AnpNetwork network = queue.First();
				queue.Remove( network );
				foreach( var device in network.Topology.Devices ) {
					if( device.IsGrouped ) { queue.Add( device.Group.Network ); }
				}

				foreach( var flow in network.Flows.FlowList ) {
					if( !foundFlows.Contains( flow ) ) {
						foundFlows.Add( flow );
					}
				}
			}

			return new SerializableCollection<IAnpFlow>( foundFlows );
		}

		/// <summary>
		/// Takes this network's own flows, then adds flows from each direct group's whole subtree
		/// unless both endpoints lie inside that group. For example, with group G holding B and C,
		/// a flow B to C stays hidden and a flow A to B is shown.
		/// </summary>
		public SerializableCollection<IAnpFlow> GetAllVisibleFlows() {
			var foundFlows = new HashSet<IAnpFlow>();
			var groups = this.Topology.Devices.Where( p => p.IsGrouped ).ToList();
			foundFlows.UnionWith( this.Flows.FlowList );
			foreach( var group in groups ) {
				var networkFlows = group.Group.Network.GetAllFlows();
				var networkDevices = group.Group.Network.GetAllDevices();

				foreach( var flow in networkFlows ) {
					if( foundFlows.Contains( flow ) ) { continue; }
					if( !( networkDevices.Contains( flow.SourceDevice ) && networkDevices.Contains( flow.DestinationDevice ) ) ) {
						foundFlows.Add( flow );
					}
				}
			}

			return new SerializableCollection<IAnpFlow>( foundFlows );
		}

		/// <summary>
		/// Each member is cleared first and the lists are emptied after the loops, because clearing
		/// a list while enumerating it would throw. Nested group networks are not walked.
		/// </summary>
		public void Clear() {

			foreach( IAnpConnection con in Topology.Connections ) {
				con.Clear();
			}

			Topology.Connections.Clear();
			foreach( IAnpDevice device in Topology.Devices ) {
				device.Clear();
			}

			Topology.Devices.Clear();

			foreach( IAnpFlow flow in Flows.FlowList ) {
				flow.Clear();
			}
			Flows.FlowList.Clear();
		}

		/// <summary>
		/// Empties the lists without calling Clear on their members, so flows keep their device and
		/// interface links and handlers.
		/// </summary>
		public void ClearLists() {
			Topology.Connections.Clear();
			Topology.Devices.Clear();
			Flows.FlowList.Clear();

		}
	}
}
