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
