// Small stand-in replacement of the QuickGraph library, written for this project.
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuickGraph
{
    /// <summary>
    /// A directed graph that keeps, for each vertex, the edges leaving it and the edges entering it.
    /// An edge can only join vertices that are already in the graph.
    /// </summary>
    public class BidirectionalGraph<TVertex, TEdge> where TEdge : IEdge<TVertex>
    {
        private readonly Dictionary<TVertex, List<TEdge>> outEdges;
        private readonly Dictionary<TVertex, List<TEdge>> inEdges;

        public BidirectionalGraph()
            : this(true)
        {
        }

        public BidirectionalGraph(bool allowParallelEdges)
            : this(allowParallelEdges, 0)
        {
        }

        public BidirectionalGraph(bool allowParallelEdges, int vertexCapacity)
        {
            AllowParallelEdges = allowParallelEdges;
            outEdges = new Dictionary<TVertex, List<TEdge>>(Math.Max(vertexCapacity, 0));
            inEdges = new Dictionary<TVertex, List<TEdge>>(Math.Max(vertexCapacity, 0));
        }

        /// <summary>
        /// Raised after a vertex or an edge was added or removed; the layout control listens to it.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// When false, a second edge with the same source and target is refused.
        /// </summary>
        public bool AllowParallelEdges { get; }

        public IEnumerable<TVertex> Vertices
        {
            get { return outEdges.Keys.ToList(); }
        }

        public int VertexCount
        {
            get { return outEdges.Count; }
        }

        public IEnumerable<TEdge> Edges
        {
            get { return outEdges.Values.SelectMany(list => list).ToList(); }
        }

        public bool ContainsVertex(TVertex vertex)
        {
            return vertex != null && outEdges.ContainsKey(vertex);
        }

        public bool ContainsEdge(TEdge edge)
        {
            return edge != null && edge.Source != null && outEdges.TryGetValue(edge.Source, out var list) && list.Contains(edge);
        }

        public IEnumerable<TEdge> OutEdges(TVertex vertex)
        {
            return outEdges[vertex].ToList();
        }

        public IEnumerable<TEdge> InEdges(TVertex vertex)
        {
            return inEdges[vertex].ToList();
        }

        /// <summary>
        /// Adds the vertex; false if it is already in the graph.
        /// </summary>
        public virtual bool AddVertex(TVertex vertex)
        {
            if (vertex == null)
            {
                throw new ArgumentNullException(nameof(vertex));
            }
            if (outEdges.ContainsKey(vertex))
            {
                return false;
            }
            outEdges.Add(vertex, new List<TEdge>());
            inEdges.Add(vertex, new List<TEdge>());
            OnChanged();
            return true;
        }

        /// <summary>
        /// Adds each vertex that is not yet in the graph and returns how many were added.
        /// </summary>
        public int AddVertexRange(IEnumerable<TVertex> vertices)
        {
            return vertices.Count(AddVertex);
        }

        /// <summary>
        /// Adds the edge between two vertices of the graph. Throws <see cref="KeyNotFoundException"/>
        /// when an end is not in the graph; false when the edge is there already or, without parallel
        /// edges, an edge with the same ends is.
        /// </summary>
        public virtual bool AddEdge(TEdge edge)
        {
            if (edge == null)
            {
                throw new ArgumentNullException(nameof(edge));
            }
            if (edge.Source == null || edge.Target == null || !outEdges.ContainsKey(edge.Source) || !inEdges.ContainsKey(edge.Target))
            {
                throw new KeyNotFoundException("An end of the edge is not a vertex of the graph.");
            }
            var sourceOut = outEdges[edge.Source];
            if (sourceOut.Contains(edge) || (!AllowParallelEdges && sourceOut.Any(e => Equals(e.Target, edge.Target))))
            {
                return false;
            }
            sourceOut.Add(edge);
            inEdges[edge.Target].Add(edge);
            OnChanged();
            return true;
        }

        /// <summary>
        /// Adds the edges one by one and returns how many were added.
        /// </summary>
        public int AddEdgeRange(IEnumerable<TEdge> edges)
        {
            return edges.Count(AddEdge);
        }

        public virtual bool RemoveEdge(TEdge edge)
        {
            if (!ContainsEdge(edge))
            {
                return false;
            }
            outEdges[edge.Source].Remove(edge);
            if (inEdges.TryGetValue(edge.Target, out var targetIn))
            {
                targetIn.Remove(edge);
            }
            OnChanged();
            return true;
        }

        /// <summary>
        /// Removes the vertex together with every edge that leaves or enters it.
        /// </summary>
        public virtual bool RemoveVertex(TVertex vertex)
        {
            if (!ContainsVertex(vertex))
            {
                return false;
            }
            foreach (var edge in outEdges[vertex])
            {
                if (!Equals(edge.Target, vertex))
                {
                    inEdges[edge.Target].Remove(edge);
                }
            }
            foreach (var edge in inEdges[vertex])
            {
                if (!Equals(edge.Source, vertex))
                {
                    outEdges[edge.Source].Remove(edge);
                }
            }
            outEdges.Remove(vertex);
            inEdges.Remove(vertex);
            OnChanged();
            return true;
        }

        private void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
