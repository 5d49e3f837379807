/*
 * Flags the graph's edges that lie on cycles by setting IsLoopEdge. FindRing walks from each root,
 * using edgeOpenList as a stack and storing on each reached vertex, in EdgeToVertex, the edge that
 * reached it. When AddEdges meets an edge to a vertex that was already reached by another path,
 * MarkLoopEdges follows EdgeToVertex back to collect that cycle. The fields are working state for
 * one FindLoops call and are emptied at its end.
 */
using System.Collections.Generic;
using Dorroro.Domain;
using System.Linq;
using Dorroro.TopologyControl.CustomGraph;

namespace Dorroro.TopologyControl.Helpers
{
    public class TopologyLoopFinder
    {
        List<DorroroVertex> notPlacedVertices = new List<DorroroVertex>();
        DorroroVertex root;
        List<DorroroEdge> edgeOpenList = new List<DorroroEdge>();
        /// <summary>
        /// Edges turned away because they were already explored or led back to the parent or the
        /// vertex itself; an edge on this list is never pushed later.
        /// </summary>
        List<DorroroEdge> edgeClosedList = new List<DorroroEdge>();

        /// <summary>
        /// Holds the Original of each edge found on a cycle; ClearResources empties it before
        /// FindLoops returns, so callers read results from IsLoopEdge.
        /// </summary>
        public IList<DorroroEdge> LoopEdges { get; set; }

        public void FindLoops(DorroroGraph graph)
        {
            LoopEdges = new List<DorroroEdge>();
            edgeOpenList = new List<DorroroEdge>();
            edgeClosedList = new List<DorroroEdge>();

            foreach (DorroroEdge edge in graph.Edges)
            {
                edge.IsLoopEdge = false;
            }
            
            // Isolated vertices are left out, and the vertex with the most edges comes first, so
            // it is the first root.
            notPlacedVertices = graph.Vertices.Where(v => v.Edges.Count > 0).OrderByDescending(v => v.Edges.Count).ToList();
            foreach (DorroroVertex vertex in notPlacedVertices)
            {
                vertex.IsExplored = false;
                foreach (KeyValuePair<double, DorroroEdge> edge in vertex.Edges)
                {
                    edge.Value.IsExplored = false;
                }
            }

            FindRing();

            // Must run before ClearResources empties LoopEdges.
            MarkLoopEdges();
            ClearResources();
        }

        private void ClearResources()
        {
            notPlacedVertices.Clear();
            edgeOpenList.Clear();
            edgeClosedList.Clear();
            root = null;
            LoopEdges.Clear();
        }

        private void MarkLoopEdges()
        {
            foreach (DorroroEdge edge in LoopEdges)
            {
                edge.IsLoopEdge = true;
            }
        }

        private bool FindRoot()
        {
            if (notPlacedVertices.Count > 0)
            {
                root = notPlacedVertices.First();
                return true;
            }
            return false;
        }

        private void FindRing()
        {
            // Each pass visits everything reachable from the first unplaced vertex, so a graph in
            // two separate parts takes two passes.
            while (FindRoot())
            {
                notPlacedVertices.Remove(root);
                DorroroVertex currentVertex = root;
                currentVertex.IsExplored = true;
                AddEdges(null, currentVertex);

                while (edgeOpenList.Count > 0)
                {
                    DorroroEdge nextEdgeToProcess = edgeOpenList.Last();
                    edgeOpenList.Remove(nextEdgeToProcess);
                    DorroroVertex parentVertex = nextEdgeToProcess.Source;
                    currentVertex = nextEdgeToProcess.Target;
                    notPlacedVertices.Remove(currentVertex);
                    AddEdges(parentVertex, currentVertex);
                }
            }
        }

        private void AddEdges(DorroroVertex parentVertex, DorroroVertex currentVertex)
        {
            foreach (KeyValuePair<double, DorroroEdge> kvp in currentVertex.Edges)
            {
                DorroroVertex targetVertex = kvp.Value.Target;
                // Explored edges, such as the reverse twin of a tree edge, and edges to the parent
                // or to the vertex itself go to the closed list.
                if (!kvp.Value.IsExplored && (targetVertex != parentVertex) && (targetVertex != currentVertex))
                {
                    // The second test lets a further link from this vertex to a target it already
                    // reached be followed as a tree edge rather than taken as a loop.
                    if (!targetVertex.IsExplored || ((targetVertex.EdgeToVertex != null) && (targetVertex.EdgeToVertex.Source == currentVertex)))
                    {
                        if (!edgeClosedList.Contains(kvp.Value))
                        {
                            kvp.Value.IsLoopEdge = false;
                            kvp.Value.Target.IsExplored = true;
                            kvp.Value.IsExplored = true;
                            // Called for its side effect of marking the target's matching edge
                            // explored, so the walk does not come back over the same link.
                            GetReversedEdge(kvp.Value);
                            edgeOpenList.Add(kvp.Value);
                            kvp.Value.Target.EdgeToVertex = kvp.Value;
                        }
                    }
                    else
                    {
                        // The target was reached by another path, so this edge closes a cycle.
                        MarkLoopEdges(kvp.Value);
                    }
                }
                else
                {
                    edgeClosedList.Add(kvp.Value);
                }
            }
        }

        /// <summary>
        /// Returns the edge in the target's map that CompareEdges matches, marking each match
        /// explored; null when none matches.
        /// </summary>
        private DorroroEdge GetReversedEdge(DorroroEdge edge)
        {
            DorroroEdge reversedEdge = null;
            foreach (KeyValuePair<double, DorroroEdge> kvp in edge.Target.Edges)
            {
                DorroroEdge tmpEdge = kvp.Value;
                if (tmpEdge.CompareEdges(edge))
                {
                    reversedEdge = tmpEdge;
                    reversedEdge.IsExplored = true;
                }
            }
            return reversedEdge;
        }

        private bool IsDifferentInterface(IDevice targetDevice, IPort oldPort, IPort newPort)
        {
            bool isDifferent = true;
            IPnInterface oldInterface = targetDevice.Interfaces.FirstOrDefault(p => p.PortList.Contains(oldPort));
            IPnInterface newInterface = targetDevice.Interfaces.FirstOrDefault(p => p.PortList.Contains(newPort));
            // A port on no interface counts as a different interface.
            if (oldInterface != null && newInterface != null && oldInterface == newInterface)
            {
                isDifferent = false; //In the case of swapping, we need not mark the edge as loop edge although LLDP Data is not same between topology and graph.
            }
            return isDifferent;
        }

        /// <summary>
        /// Flags the target's tree edge, then walks back from the closing edge through the
        /// EdgeToVertex chain of its sources. It stops at the tree edge's source, at an edge that
        /// is already flagged, or at null. Example: with tree A-B-C-D and closing edge D to B, it
        /// flags A to B, D to B, C to D and B to C.
        /// </summary>
        private void MarkLoopEdges(DorroroEdge edge)
        {
            DorroroEdge sourceEdge = edge;

            DorroroVertex endVertex = edge.Target;

            if (LoopEdges.Contains(sourceEdge.Original))
                return;

            // Mark end edge
            DorroroEdge endEdge = edge.Target.EdgeToVertex;
            // Returns without flagging anything when the target has no tree edge, as with the root
            // of a walk.
            if (endEdge == null)
                return;

            endVertex = endEdge.Source;
            LoopEdges.Add(endEdge.Original);
            endEdge.IsLoopEdge = true;

            // Mark all edges in loop
            while (sourceEdge != null && !sourceEdge.IsLoopEdge)
            {
                LoopEdges.Add(sourceEdge.Original);
                sourceEdge.IsLoopEdge = true;

                if (sourceEdge.Source == endVertex)
                    break;

                sourceEdge = sourceEdge.Source.EdgeToVertex;
            }
        }
    }
}
