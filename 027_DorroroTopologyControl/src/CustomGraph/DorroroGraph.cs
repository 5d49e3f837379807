using GraphSharp.Controls;
using Dorroro.Domain;
using QuickGraph;

namespace Dorroro.TopologyControl.CustomGraph
{
    /// <summary>
    /// QuickGraph bidirectional graph of topology vertices and edges; only edge addition is
    /// serialized by a lock.
    /// </summary>
    public class DorroroGraph: BidirectionalGraph<DorroroVertex, DorroroEdge>
    {
        /// <summary>
        /// This lock is held only by AddEdge; vertex changes, removals and reads do not take it.
        /// </summary>
        private readonly object edgeCollectionSyncRoot = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="DorroroGraph"/> class.
        /// </summary>
        public DorroroGraph() 
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DorroroGraph"/> class with settable value of AllowParallelEdges
        /// </summary>
        /// <param name="allowParallelEdges"></param>
        public DorroroGraph( bool allowParallelEdges ) : base( allowParallelEdges )
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DorroroGraph"/>
        /// </summary>
        /// <param name="allowParallelEdges">if set to <c>true</c> [allow parallel edges].</param>
        /// <param name="vertexCapacity">The vertex capacity.</param>
        public DorroroGraph( bool allowParallelEdges, int vertexCapacity ) : base( allowParallelEdges, vertexCapacity )
        {
        }

        /// <summary>
        /// Adds the edge and returns flag if the edge was added to a graph.
        /// </summary>
        /// <param name="e">The <see cref="DorroroEdge"/> to add to the set.</param>
        /// <returns>
        /// Returns true if added to the set, false if already exists.
        /// </returns>
        public override bool AddEdge( DorroroEdge e )
        {
            // Concurrent AddEdge calls are serialized so that the edge lists are not modified by
            // two threads at once.
            lock ( edgeCollectionSyncRoot )
            {
                // Returns false when the graph refuses the edge, for example a duplicate when
                // parallel edges are not allowed.
                return base.AddEdge( e );
            }
        }
    }

    #region mapping of support classes between dorroro graph model and graphsharp model
    
    /// <summary>
    /// Binds the GraphSharp layout control to DorroroGraph so the view can lay out these vertex and
    /// edge types.
    /// </summary>
    public class DorroroGraphLayout : GraphLayout<DorroroVertex, DorroroEdge, DorroroGraph>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DorroroGraphLayout"/> class.
        /// </summary>
        public DorroroGraphLayout()
        {
            
        }

        /// <summary>
        /// The vertex control that holds the element a mouse event came from; null when the
        /// pointer is on no vertex.
        /// </summary>
        public static VertexControl VertexControlAt(object originalSource)
        {
            var element = originalSource as System.Windows.DependencyObject;
            while (element != null && !(element is VertexControl))
            {
                element = System.Windows.Media.VisualTreeHelper.GetParent(element);
            }

            return element as VertexControl;
        }
    }
    #endregion
}
