using System.ComponentModel;
using System.Threading;
using Dorroro.Domain;
using Dorroro.TopologyControl.DeviceEncapsulations;
using Dorroro.TopologyControl.Enums;
using QuickGraph;

namespace Dorroro.TopologyControl.CustomGraph
{
    /// <summary>
    /// A link between two device ports. Its <see cref="ReversedEdge"/> is the same link seen from
    /// the target; both carry one <see cref="EdgeNumber"/>.
    /// </summary>
    public class DorroroEdge : Edge<DorroroVertex>, INotifyPropertyChanged
    {
        private static int lastEdgeNumber;

        private DorroroEdge reversedEdge;
        private bool isLoopEdge;
        private ComparisonDeviceEnum comparisonState;

        public DorroroEdge(DorroroVertex source, PortData sourcePort, DorroroVertex target, PortData targetPort)
            : this(source, sourcePort, target, targetPort, ComparisonDeviceEnum.Real)
        {
        }

        public DorroroEdge(DorroroVertex source, PortData sourcePort, DorroroVertex target, PortData targetPort, ComparisonDeviceEnum comparisonState)
            : this(source, sourcePort, target, targetPort, comparisonState, Interlocked.Increment(ref lastEdgeNumber))
        {
        }

        private DorroroEdge(DorroroVertex source, PortData sourcePort, DorroroVertex target, PortData targetPort, ComparisonDeviceEnum comparisonState, int edgeNumber)
            : base(source, target)
        {
            SourcePort = sourcePort;
            TargetPort = targetPort;
            this.comparisonState = comparisonState;
            EdgeNumber = edgeNumber;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Number of the link, unique in the program; the ports of the link hold it too.
        /// </summary>
        public int EdgeNumber { get; }

        public PortData SourcePort { get; private set; }

        public PortData TargetPort { get; private set; }

        public int SourcePortIndex
        {
            get { return SourcePort.PortNumber; }
        }

        public int TargetPortIndex
        {
            get { return TargetPort.PortNumber; }
        }

        /// <summary>
        /// The same link from target to source, made once on first use; its
        /// <see cref="Original"/> is this edge.
        /// </summary>
        public DorroroEdge ReversedEdge
        {
            get
            {
                if (reversedEdge == null)
                {
                    reversedEdge = new DorroroEdge(Target, TargetPort, Source, SourcePort, comparisonState, EdgeNumber)
                    {
                        reversedEdge = this,
                        Original = this
                    };
                }
                return reversedEdge;
            }
        }

        public bool IsReversed { get; set; }

        /// <summary>
        /// The edge as it stands in the graph (the forward one).
        /// </summary>
        public DorroroEdge Original { get; set; }

        /// <summary>
        /// Visited mark of the loop search.
        /// </summary>
        public bool IsExplored { get; set; }

        /// <summary>
        /// True when the link closes a ring of the topology.
        /// </summary>
        public bool IsLoopEdge
        {
            get { return isLoopEdge; }
            set
            {
                isLoopEdge = value;
                OnPropertyChanged("IsLoopEdge");
            }
        }

        /// <summary>
        /// Which topology of a comparison the link comes from.
        /// </summary>
        public ComparisonDeviceEnum ComparisonState
        {
            get { return comparisonState; }
            set
            {
                comparisonState = value;
                OnPropertyChanged("ComparisonState");
            }
        }

        /// <summary>
        /// True when just one end is a fiber optic port, so a coupler sits between the two.
        /// </summary>
        public bool IsHalfFiberOptic
        {
            get { return SourcePort.IsFiberOptic != TargetPort.IsFiberOptic; }
        }

        /// <summary>
        /// True when the source port is gone, down or sees no neighbour any more.
        /// </summary>
        public bool IsSourceDisconnected
        {
            get
            {
                var port = SourcePort?.Port;
                return port == null || port.OperStatus != PortState.Up || !port.HasNeighbor;
            }
        }

        /// <summary>
        /// In a comparison of the real topology with a snapshot: the snapshot's link that matches
        /// this real link.
        /// </summary>
        public DorroroEdge SnapshotEdge { get; set; }

        /// <summary>
        /// True when this link is a snapshot's link that a real link matches.
        /// </summary>
        public bool IsSnapshotEdge { get; set; }

        /// <summary>
        /// True when both links leave their devices at the same port number.
        /// </summary>
        public bool CompareSourcePortLabels(DorroroEdge edge)
        {
            return edge?.SourcePort != null && SourcePort != null && SourcePort.PortNumber == edge.SourcePort.PortNumber;
        }

        /// <summary>
        /// True when <paramref name="edge"/> joins the same two ports as this link, in either
        /// direction (the loop search looks for the other direction, the comparison for a link of
        /// the other topology).
        /// </summary>
        public bool CompareEdges(DorroroEdge edge)
        {
            return edge != null && SourcePort?.Port != null && TargetPort?.Port != null
                   && ((SourcePort.Port == edge.TargetPort?.Port && TargetPort.Port == edge.SourcePort?.Port)
                       || (SourcePort.Port == edge.SourcePort?.Port && TargetPort.Port == edge.TargetPort?.Port));
        }

        /// <summary>
        /// Drops the references to ports and the other direction.
        /// </summary>
        public void Clear()
        {
            SourcePort = null;
            TargetPort = null;
            reversedEdge = null;
            Original = null;
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
