using Dorroro.Domain;
using Dorroro.Scanner.DataStructures;

namespace Dorroro.TopologyControl.DataStructures
{
    /// <summary>
    /// this class is used whenever we need to add topology information
    /// to the table. This basically encapsulates the TopologyItems and provide
    /// functionality on top of it.
    /// </summary>
    /// <typeparam name="T">Either <see cref="ITopologyItem"/> or one of its sub <see cref="IPnDevice"/>, <see cref="IPort"/> etc.</typeparam>

    public class TopologyItemTableEntry<T>: DataTableEntry
    {
        /// <summary>
        /// The item is fixed for the lifetime of the entry; a different item needs a new entry.
        /// </summary>
        public TopologyItemTableEntry( T topologyItem )
        {
            TopologyItem = topologyItem;
        }

        /// <summary>
        /// Gets the topology item a <see cref="ITopologyItem"/>.
        /// </summary>
        /// <value>The topology item.</value>
        public T TopologyItem { get; }
    }
}
