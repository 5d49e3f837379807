using System.Collections.Generic;
using Dorroro.TopologyControl.DeviceEncapsulations;
using GraphSharp.Algorithms.AlgorithmDataStructures;
using Velteza.Common.ViewModels;

namespace Dorroro.TopologyControl.CustomGraph
{
    /// <summary>
    /// One device in the topology graph, with the walk marks the graph algorithms (loop search,
    /// ordered reset, limited graph) set on it.
    /// </summary>
    public class DorroroVertex : ViewModelBase
    {
        private bool isValidTarget;

        public DorroroVertex(DeviceData deviceData)
        {
            DeviceData = deviceData;
            Label = new DeviceLabel(deviceData.Device);
            Edges = new AATree<DorroroEdge>();
        }

        public DeviceData DeviceData { get; private set; }

        /// <summary>
        /// The device's kind; vertices with equal labels are possible matches of each other.
        /// </summary>
        public DeviceLabel Label { get; }

        /// <summary>
        /// The edges at this vertex keyed by port number; each one leads away from this vertex
        /// (the target side holds the reversed edge). Filled by the topology view model.
        /// </summary>
        public AATree<DorroroEdge> Edges { get; set; }

        /// <summary>
        /// Visited mark of the limited graph walk.
        /// </summary>
        public bool IsChecked { get; set; }

        /// <summary>
        /// Visited mark of the loop search and the ordered reset.
        /// </summary>
        public bool IsExplored { get; set; }

        /// <summary>
        /// The edge by which the loop search reached this vertex.
        /// </summary>
        public DorroroEdge EdgeToVertex { get; set; }

        /// <summary>
        /// Hops from the reset root (the PC when it is in the graph).
        /// </summary>
        public int ResetDistance { get; set; }

        /// <summary>
        /// True while a dragged configured device may be dropped on this device.
        /// </summary>
        public bool IsValidTarget
        {
            get { return isValidTarget; }
            set
            {
                isValidTarget = value;
                OnPropertyChanged("IsValidTarget");
            }
        }

        /// <summary>
        /// In a comparison graph: the vertex of the first (model) topology that this vertex shows.
        /// </summary>
        public DorroroVertex ModelVertex { get; set; }

        /// <summary>
        /// The key the comparison view finds a device's vertex by: name of station, device ID and
        /// manufacturer ID (hex, four digits at least).
        /// </summary>
        public string NameLabel => DeviceData?.Device == null ? null
            : DeviceData.Device.NameOfStation + DeviceData.Device.DeviceID.ToString("X4") + DeviceData.Device.ManufacturerID.ToString("X4");

        /// <summary>
        /// In a comparison graph: the vertex of the second topology that this vertex shows.
        /// </summary>
        public DorroroVertex ComparisonVertex { get; set; }

        /// <summary>
        /// Similarity score of each candidate of the other topology; higher means more alike.
        /// </summary>
        public Dictionary<DorroroVertex, int> Similarity { get; set; } = new Dictionary<DorroroVertex, int>();

        /// <summary>
        /// True once the matching has confirmed a partner for this vertex.
        /// </summary>
        public bool IsAssigned { get; set; }

        /// <summary>
        /// The matching round that last stamped this vertex.
        /// </summary>
        public int GuessCount { get; set; }

        /// <summary>
        /// The first-level neighbours, each with its second-level neighbours.
        /// </summary>
        public Dictionary<DorroroVertex, List<DorroroVertex>> Neighbors { get; private set; } = new Dictionary<DorroroVertex, List<DorroroVertex>>();

        /// <summary>
        /// How many first- and second-level neighbours the neighbour search recorded.
        /// </summary>
        public int NeighborsCount { get; set; }

        /// <summary>
        /// Hops from the root of the neighbour search.
        /// </summary>
        public int NeighborLevelIndex { get; set; }

        /// <summary>
        /// The vertex by which the neighbour search reached this vertex.
        /// </summary>
        public DorroroVertex Parent { get; set; }

        /// <summary>
        /// True once a comparison vertex was created for this vertex.
        /// </summary>
        public bool IsCreated { get; set; }

        /// <summary>
        /// Hops to the nearest vertex that differs between the topologies.
        /// </summary>
        public int NearestDifferent { get; set; }

        /// <summary>
        /// Weight of this vertex in the walk that ranks possible matches; halves with each hop.
        /// </summary>
        public double Weight { get; set; }

        /// <summary>
        /// The key of the walk that last visited this vertex.
        /// </summary>
        public int ComparisonKey { get; set; }

        /// <summary>
        /// Forgets the marks of the matching (scores, partner, neighbours) before a new comparison.
        /// </summary>
        public void ClearComparison()
        {
            Similarity = new Dictionary<DorroroVertex, int>();
            IsAssigned = false;
            GuessCount = 0;
            Neighbors = new Dictionary<DorroroVertex, List<DorroroVertex>>();
            NeighborsCount = 0;
            NeighborLevelIndex = 0;
            Parent = null;
            IsCreated = false;
        }

        /// <summary>
        /// Forgets the marks of the nearest-difference walk.
        /// </summary>
        public void ResetComparison()
        {
            IsChecked = false;
            NearestDifferent = int.MaxValue;
            Weight = 0;
            ComparisonKey = 0;
        }

        /// <summary>
        /// Drops the references to the device, its ports and the edges.
        /// </summary>
        public void Clear()
        {
            DeviceData?.Clear();
            Edges = new AATree<DorroroEdge>();
            EdgeToVertex = null;
        }

        public override string ToString()
        {
            return DeviceData?.Device?.NameOfStation ?? Label.ToString();
        }
    }
}
