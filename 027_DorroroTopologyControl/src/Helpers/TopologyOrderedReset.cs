/*
 * Gives each vertex that has edges a ResetDistance, which is its hop count from the root of its
 * walk along the edges that first reached it. CalculateResetDistance clears the loop flags,
 * explored flags and distances, and prefers as root the vertex whose device ID is int.MaxValue.
 * ResolveResetDistance walks with edgeOpenList as a stack, and AddEdges sets each newly reached
 * vertex one more than the vertex it came from.
 */
using System.Collections.Generic;
using System.Linq;
using Dorroro.TopologyControl.CustomGraph;

namespace Dorroro.TopologyControl.Helpers
{
    public class TopologyOrderedReset
    {
        List<DorroroVertex> notPlacedVertices = new List<DorroroVertex>();
        DorroroVertex root;
        List<DorroroEdge> edgeOpenList = new List<DorroroEdge>();
        List<DorroroEdge> edgeClosedList = new List<DorroroEdge>();

        public void CalculateResetDistance(DorroroGraph graph)
        {
            edgeOpenList = new List<DorroroEdge>();
            edgeClosedList = new List<DorroroEdge>();

            foreach (DorroroEdge edge in graph.Edges)
            {
                edge.IsLoopEdge = false;
            }

            notPlacedVertices = graph.Vertices.Where(v => v.Edges.Count > 0).OrderByDescending(v => v.Edges.Count).ToList();
            // Null when no vertex has that ID; FindRoot then falls back to the vertex with the
            // most edges.
            root = notPlacedVertices.FirstOrDefault(p => p.DeviceData.Device.DeviceID == int.MaxValue);
            foreach (DorroroVertex vertex in notPlacedVertices)
            {
                vertex.IsExplored = false;
                // Isolated vertices keep their old distance and are never visited.
                vertex.ResetDistance = 0;
            }

            ResolveResetDistance();
        }

        private bool FindRoot()
        {
            // The preferred root is used until it has been placed; after that, each new pass
            // starts at the first unplaced vertex with distance 0.
            if (root != null && notPlacedVertices.Contains(root))
            {
                return true;
            }
            else if (notPlacedVertices.Count > 0)
            {
                root = notPlacedVertices.First();
                return true;
            }
            return false;
        }

        private void ResolveResetDistance()
        {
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
                if ((targetVertex != parentVertex) && (targetVertex != currentVertex))
                {
                    // A vertex is pushed only once, so every later edge to it is dropped.
                    if (!targetVertex.IsExplored && !edgeClosedList.Contains(kvp.Value))
                    {
                        kvp.Value.IsLoopEdge = false;
                        kvp.Value.Target.IsExplored = true;
                        // The distance is fixed when the vertex is first pushed. Example: root R
                        // with edges to A and B, and an edge from B to C: A and B get 1, C gets 2,
                        // and an edge from A to B changes nothing because B is already explored.
                        kvp.Value.Target.ResetDistance = kvp.Value.Source.ResetDistance + 1;
                        edgeOpenList.Add(kvp.Value);
                    }
                }
                else
                {
                    // Edges back to the parent or to the vertex itself are recorded so they are
                    // never pushed.
                    edgeClosedList.Add(kvp.Value);
                }
            }
        }
    }
}
