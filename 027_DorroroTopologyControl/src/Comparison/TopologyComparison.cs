namespace Dorroro.TopologyControl.Comparison
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using CustomGraph;
    using DeviceEncapsulations;
    using Domain;
    using Enums;
    using Gui.Common.Controls;
    using ViewModels;

    /// <summary>
    ///     Helper class for creating a topology where devices have been changed.
    /// </summary>
    public class TopologyComparison : IDisposable
    {
        /// <summary>
        ///     The list of vertices which have not been placed.
        /// </summary>
        private List<DorroroVertex> notPlacedVertices = new List<DorroroVertex>();

        /// <summary>
        ///     Has the root of the search tree.
        /// </summary>
        private DorroroVertex root;

        /// <summary>
        ///     The open list of edges of the vertices to be reached.
        /// </summary>
        private readonly List<DorroroEdge> edgeOpenList = new List<DorroroEdge>();

        /// <summary>
        ///     The ID of the checked parent.
        /// </summary>
        private int parentID;

        /// <summary>
        ///     The ID of the checked vertex.
        /// </summary>
        private int currentID;

        /// <summary>
        ///     The root of the vertex to which is wanted to get the diagnosis.
        /// </summary>
        private DorroroVertex configuredRoot;

        /// <summary>
        ///     A random number generator.
        /// </summary>
        private readonly Random rand = new Random();

        /// <summary>
        ///     The key to flag a match in the device comparison.
        /// </summary>
        private int checkedKey;

        #region for creating the topology

        /// <summary>
        ///     The dictionary of devices created for the topology.
        /// </summary>
        private ObservableDictionary<IDevice, DorroroVertex> createdDevices;

        /// <summary>
        ///     Contains the added vertices.
        /// </summary>
        private Dictionary<string, DorroroVertex> addedVertices = new Dictionary<string, DorroroVertex>();

        /// <summary>
        ///     A list with the added edges to prevent adding the same edge multiple times.
        /// </summary>
        private Dictionary<string, DorroroEdge> addedEdges = new Dictionary<string, DorroroEdge>();

        /// <summary>
        ///     A list with the added edges to prevent adding the same edge multiple times.
        /// </summary>
        private readonly Dictionary<string, DorroroEdge> addedTwoWayEdges = new Dictionary<string, DorroroEdge>();

        /// <summary>
        ///     A list with the added edges to prevent adding the same edge multiple times.
        /// </summary>
        private readonly Dictionary<string, DorroroEdge> addedSnapshotEdges = new Dictionary<string, DorroroEdge>();

        /// <summary>
        ///     The source vertex name.
        /// </summary>
        private string sourceVertexName;

        /// <summary>
        ///     The target vertex name.
        /// </summary>
        private string targetVertexName;

        /// <summary>
        ///     The source name.
        /// </summary>
        private string sourceName;

        /// <summary>
        ///     The target name.
        /// </summary>
        private string targetName;

        /// <summary>
        ///     The index of the source port in the dictionary.
        /// </summary>
        private int sourcePortIfIndex;

        /// <summary>
        ///     The index of the target port in the dictionary.
        /// </summary>
        private int targetPortIfIndex;

        /// <summary>
        ///     A key for the edge.
        /// </summary>
        private string key;

        /// <summary>
        ///     A key for the reversed edge.
        /// </summary>
        private string reversedKey;

        /// <summary>
        ///     The source vertex.
        /// </summary>
        private DorroroVertex source;

        /// <summary>
        ///     The target vertex.
        /// </summary>
        private DorroroVertex target;

        /// <summary>
        ///     The source port.
        /// </summary>
        private PortData sourcePort;

        /// <summary>
        ///     The target port.
        /// </summary>
        private PortData targetPort;

        /// <summary>
        ///     The created edge.
        /// </summary>
        private DorroroEdge edge;

        /// <summary>
        ///     The added snapshot edge.
        /// </summary>
        private DorroroEdge snapshotEdge;

        /// <summary>
        ///     The index of the device in the dictionary.
        /// </summary>
        private int index;

        #endregion

        /// <summary>
        /// The port links between two devices
        /// </summary>
        /// <param name="highlightedVertex">The highlighted vertex.</param>
        /// <param name="highlightedVertexConfigured">The highlighted vertex configured.</param>
        /// <param name="differentPorts">The different ports.</param>
        /// <returns>The ICollection{PortData}.</returns>
        public ICollection<PortData> CompareConnections(DorroroVertex highlightedVertex, DorroroVertex highlightedVertexConfigured, ICollection<PortData> differentPorts)
        {
            // Flags from the previous call are cleared before the collection is emptied. Otherwise
            // ports that are no longer listed would still show as different.
            foreach (PortData item in differentPorts)
            {
                item.IsDifferent = false;
            }

            differentPorts.Clear();
            // Fills and returns the same collection the caller passed in.
            ComparePortsAndTargetsOfEdges(highlightedVertex, highlightedVertexConfigured, differentPorts);
            return differentPorts;
        }

        /// <summary>
        /// Compares the ports and targets of edges.
        /// </summary>
        /// <param name="highlightedVertex">The highlighted vertex.</param>
        /// <param name="highlightedVertexConfigured">The highlighted vertex configured.</param>
        /// <param name="differentPorts">The different ports.</param>
        public static void ComparePortsAndTargetsOfEdges(DorroroVertex highlightedVertex, DorroroVertex highlightedVertexConfigured, ICollection<PortData> differentPorts)
        {
            // Without a configured counterpart or without real links nothing is added, and the
            // collection stays empty.
            if (highlightedVertexConfigured != null && highlightedVertex != null && highlightedVertex.Edges.Count > 0)
            {
                foreach (KeyValuePair<double, DorroroEdge> edge in highlightedVertex.Edges)
                {
                    PortData port = edge.Value.SourcePort;
                    PortData targetPort = edge.Value.TargetPort;
                    int sourcePortIndex = edge.Value.SourcePortIndex;
                    int targetPortIndex = edge.Value.TargetPortIndex;
                    string targetType = edge.Value.Target.DeviceData.Device.DeviceType;

                    // Each real source port is presumed different until a configured edge proves
                    // otherwise.
                    port.IsDifferent = true;
                    differentPorts.Add(port);

                    if (highlightedVertexConfigured.Edges.Count > 0)
                    {
                        foreach (KeyValuePair<double, DorroroEdge> configuredEdge in highlightedVertexConfigured.Edges)
                        {
                            int sourcePortIndexConfigured = configuredEdge.Value.SourcePortIndex;
                            int targetPortIndexConfigured = configuredEdge.Value.TargetPortIndex;
                            string targetTypeConfigured = configuredEdge.Value.Target.DeviceData.Device.DeviceType;

                            // A configured edge counts as the same link when it leaves the same
                            // source port index and reaches a device of the same type; the exact
                            // target device is not compared. On such a match, a different target
                            // port index flags the target port instead.
                            if (targetType == targetTypeConfigured)
                            {
                                if (sourcePortIndex == sourcePortIndexConfigured)
                                {
                                    port.IsDifferent = false;
                                    differentPorts.Remove(port);
                                    if (targetPortIndex != targetPortIndexConfigured)
                                    {
                                        targetPort.IsDifferent = true;
                                        differentPorts.Add(targetPort);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Orders the possible replacement devices by their priority.
        /// </summary>
        /// <param name="selectedVertex">The selected vertex.</param>
        /// <param name="possibleMatchesList">The possible matches.</param>
        /// <returns>The ordered possible matches.</returns>
        public ObservableCollection<DorroroVertex> OrderPossibleMatches(DorroroVertex selectedVertex, IEnumerable<DorroroVertex> possibleMatchesList)
        {
            // Priorities must be written before sorting, because OrderMatches sorts on the stored
            // DeviceOptionPriority.
            this.DeterminePrioritiesOfMatches(selectedVertex, possibleMatchesList);
            return OrderMatches(possibleMatchesList);
        }

        /// <summary>
        ///     Determines the priorities of matches.
        /// </summary>
        /// <param name="selectedVertex">The selected vertex.</param>
        /// <param name="possibleMatchesList">The possible matches.</param>
        private void DeterminePrioritiesOfMatches(DorroroVertex selectedVertex, IEnumerable<DorroroVertex> possibleMatchesList)
        {
            foreach (DorroroVertex matchVertex in possibleMatchesList)
            {
                // Priorities are rebuilt from zero on every call: 1 per matched connection, 1 for
                // the same port count and 2 for the same NearestDifferent. A candidate with three
                // matched connections, equal port count and equal distance scores 3 + 1 + 2 = 6.
                matchVertex.DeviceData.DeviceOptionPriority = 0;
                // A selected vertex without links yields no connection points, so only port count
                // and distance can score.
                if (selectedVertex.Edges.Count > 0)
                {
                    this.CompareEdges(selectedVertex, matchVertex);
                }

                if (matchVertex.DeviceData.Device.PortList.Count() == selectedVertex.DeviceData.Device.PortList.Count())
                {
                    matchVertex.DeviceData.DeviceOptionPriority++;
                }

                if (matchVertex.NearestDifferent == selectedVertex.NearestDifferent)
                {
                    matchVertex.DeviceData.DeviceOptionPriority += 2;
                }
            }
        }

        /// <summary>
        ///     Orders the matches.
        /// </summary>
        /// <param name="possibleMatchesList">The possible matches list.</param>
        /// <returns>The the ordered possible matches.</returns>
        private static ObservableCollection<DorroroVertex> OrderMatches(IEnumerable<DorroroVertex> possibleMatchesList)
        {
            // OrderByDescending is stable, so candidates with equal priority keep their input
            // order.
            IOrderedEnumerable<DorroroVertex> possibleMatchesListOrdered = possibleMatchesList.OrderByDescending(p => p.DeviceData.DeviceOptionPriority);
            var posMatchesList = new ObservableCollection<DorroroVertex>();
            int count = 0;
            foreach (DorroroVertex match in possibleMatchesListOrdered)
            {
                count++;
                // DeviceOption receives the 1-based rank as text, with "1" for the highest
                // priority.
                match.DeviceData.DeviceOption = count.ToString();
                posMatchesList.Add(match);
            }

            return posMatchesList;
        }

        /// <summary>
        ///     Compares the edges of two device candidates.
        /// </summary>
        /// <param name="selectedVertex">The selected vertex.</param>
        /// <param name="matchVertex">The candidat vertex.</param>
        private void CompareEdges(DorroroVertex selectedVertex, DorroroVertex matchVertex)
        {
            string candidateKey;
            string startKey;
            IDictionary<DorroroVertex, IList<DorroroEdge>> candidateVertices =
                new Dictionary<DorroroVertex, IList<DorroroEdge>>();

            IDictionary<DorroroVertex, IList<DorroroEdge>> startVertices = new Dictionary<DorroroVertex, IList<DorroroEdge>>();

            // Weights start at 1 and halve per hop in AddEdges, giving direct neighbours 0.5 and
            // their neighbours 0.25.
            selectedVertex.Weight = 1;
            matchVertex.Weight = 1;

            // From here on, vertices queued by AddEdges are stamped with this new random value, so
            // stamps left in ComparisonKey by earlier comparisons are not taken as visited.
            this.checkedKey = this.rand.Next();

            // Both sides are keyed by selectedVertex, so the first round pairs the selected
            // vertex's edges with the candidate's edges. Later rounds key both sides by the
            // selected side's target vertex.
            AddEdges(candidateVertices, selectedVertex, selectedVertex, selectedVertex);
            AddEdges(startVertices, selectedVertex, matchVertex, matchVertex);

            // Runs until either side has nothing left to compare. Each round takes one key from
            // candidateVertices and removes it at the end.
            while (candidateVertices.Count > 0 && startVertices.Count > 0)
            {
                DorroroEdge edge;
                DorroroVertex startVertexKey = candidateVertices.Keys.First();
                IList<DorroroEdge> oldEdgesList = candidateVertices[startVertexKey];

                if (startVertices.TryGetValue(startVertexKey, out IList<DorroroEdge> newEdgesList))
                {
                    while (oldEdgesList.Count > 0)
                    {
                        edge = oldEdgesList.First();
                        candidateKey = GetComparisonKey(edge);

                        foreach (DorroroEdge connection in newEdgesList)
                        {
                            startKey = GetComparisonKey(connection);
                            // Two edges match when they reach the same device ID through the same
                            // pair of port numbers. Every match adds 1 to the candidate's priority
                            // and queues the next hop on both sides.
                            if (candidateKey == startKey)
                            {
                                GetComparisonPortKey(connection);
                                GetComparisonPortKey(edge);

                                matchVertex.DeviceData.DeviceOptionPriority++;
                                // The edge source is passed as parent so the walk does not step
                                // back across the edge it came from.
                                AddEdges(candidateVertices, edge.Target, edge.Source, edge.Target);
                                AddEdges(startVertices, edge.Target, connection.Source, connection.Target);
                            }
                        }

                        oldEdgesList.Remove(edge);
                    }

                    startVertices.Remove(startVertexKey);
                }

                candidateVertices.Remove(startVertexKey);
            }
        }

        /// <summary>
        ///     Adds the edges of a vertex to the corresponding dictionary.
        /// </summary>
        /// <param name="edges">The dictionary.</param>
        /// <param name="key">The key for the dictionary value.</param>
        /// <param name="parent">The parent control unit.</param>
        /// <param name="current">The current control unit.</param>
        private void AddEdges(
            IDictionary<DorroroVertex, IList<DorroroEdge>> edges,
            DorroroVertex key,
            DorroroVertex parent,
            DorroroVertex current)
        {
            var edgeList = new List<DorroroEdge>();
            // Assigning through the indexer replaces any list already stored under this key.
            edges[key] = edgeList;

            if (current.Edges.Count > 0)
            {
                foreach (KeyValuePair<double, DorroroEdge> edge in current.Edges)
                {
                    // The parent and any vertex already stamped with checkedKey are skipped, so a
                    // vertex reachable by two paths is queued once.
                    if (edge.Value.Target != parent && edge.Value.Target.ComparisonKey != this.checkedKey)
                    {
                        edge.Value.Target.Weight = current.Weight * 0.5;
                        edgeList.Add(edge.Value);
                        edge.Value.Target.ComparisonKey = this.checkedKey;
                    }
                }
            }
        }

        /// <summary>
        ///     the compare key for connections.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <returns>The comparison key as string</returns>
        private static string GetComparisonKey(DorroroEdge connection)
        {
            string key = connection.Target.DeviceData.Device.DeviceID.ToString();
            int targetIndex = connection.TargetPort.PortNumber;
            int sourceIndex = connection.SourcePort.PortNumber;

            // Example: device ID 42 reached on target port 2 from source port 1 gives "42@2@1".
            // Port numbers are used here, not the edge's port indices.
            return key + "@" + targetIndex + "@" + sourceIndex;
        }

        /// <summary>
        ///     Gets the compare key for ports.
        /// </summary>
        /// <param name="connection">The connection</param>
        /// <returns>The comparison key as string</returns>
        private static string GetComparisonPortKey(DorroroEdge connection)
        {
            int targetIndex = connection.TargetPort.PortNumber;
            int sourceIndex = connection.SourcePort.PortNumber;

            // Example: target port 2 and source port 1 give "2@1".
            return targetIndex + "@" + sourceIndex;
        }

        /// <summary>
        ///     Calculates the distances to the nearest different devices.
        /// </summary>
        /// <param name="realGraph">The graph with all the real devices.</param>
        /// <param name="configuredGraph">The configured graph.</param>
        public void CalculateNearestDifferent(DorroroGraph realGraph, DorroroGraph configuredGraph)
        {
            // The configured graph is processed first, and the root it ends with is kept in
            // configuredRoot before the real graph reuses the same fields.
            this.configuredRoot = null;
            this.FindNearestDifferent(configuredGraph);
            this.configuredRoot = this.root;
            this.FindNearestDifferent(realGraph);
        }

        /// <summary>
        ///     Finds the distances to the nearest different devices in a graph.
        /// </summary>
        /// <param name="graph">The graph.</param>
        private void FindNearestDifferent(DorroroGraph graph)
        {
            // Only linked vertices take part, most links first, so FindRoot tries hub devices
            // first. Isolated vertices are neither reset nor visited.
            this.notPlacedVertices = graph.Vertices.Where(v => v.Edges.Count > 0).OrderByDescending(v => v.Edges.Count).ToList();

            DorroroEdge edge;
            DorroroVertex targetVertex;
            DorroroVertex sourceVertex;

            foreach (DorroroVertex vertex in this.notPlacedVertices)
            {
                vertex.ResetComparison();
            }
            
            // Every round removes its root from the list, so the loop ends after at most one round
            // per linked vertex. Each round covers what is reachable from its root and not yet
            // checked.
            while (this.FindRoot())
            {
                this.notPlacedVertices.Remove(this.root);
                this.root.IsChecked = true;
                this.root.NearestDifferent = 1;

                foreach (KeyValuePair<double, DorroroEdge> nextEdge in this.root.Edges)
                {
                    // Marking the neighbours before the walk keeps AddEdges from queuing them a
                    // second time through another path.
                    nextEdge.Value.Target.IsChecked = true;
                    this.edgeOpenList.Add(nextEdge.Value);
                }

                while (this.edgeOpenList.Count > 0)
                {
                    // The open list is used as a stack that always takes the last added edge, so
                    // the tree grows depth first.
                    edge = this.edgeOpenList[this.edgeOpenList.Count - 1];
                    sourceVertex = edge.Source;
                    targetVertex = edge.Target;

                    this.parentID = sourceVertex.DeviceData.Device.DeviceID;
                    this.currentID = targetVertex.DeviceData.Device.DeviceID;

                    // Distance counting restarts whenever the device ID changes. A chain of root,
                    // same-ID vertex, same-ID vertex gives 1, 2, 3, while a neighbour with another
                    // ID gets 1 again.
                    if (this.parentID == this.currentID)
                    {
                        targetVertex.NearestDifferent = sourceVertex.NearestDifferent + 1;
                    }
                    else
                    {
                        targetVertex.NearestDifferent = 1;
                    }

                    targetVertex.IsChecked = true;
                    // The tree edge is stored so CalculateNearestDifferent can walk back from this
                    // vertex toward the root.
                    targetVertex.EdgeToVertex = edge;
                    this.notPlacedVertices.Remove(targetVertex);
                    this.edgeOpenList.Remove(edge);
                    this.AddEdges(sourceVertex, targetVertex);
                }
            }
        }

        /// <summary>
        ///     Finds the root element.
        /// </summary>
        /// <returns>A value indicating weather there are still vertices to be assigned.</returns>
        private bool FindRoot()
        {
            if (this.notPlacedVertices.Count > 0)
            {
                this.root = this.notPlacedVertices[0];
                DeviceConfigState state = this.root.DeviceData.ConfigurationState;

                bool hasFound = true;
                // This local shadows the field of the same name, so the counter that GetVertexName
                // uses for generated names is not touched here.
                int index = 0;
                // Vertices that exist only in the real or only in the projected topology are
                // skipped, so the root is the device with the most links that is present in both.
                // If every remaining vertex is one-sided, the loop runs off the end and the root
                // stays on the last vertex, which has the fewest links. True is still returned,
                // because a vertex remains.
                while (hasFound && (state == DeviceConfigState.RealOnly || state == DeviceConfigState.ProjectedOnly))
                {
                    index++;
                    if (this.notPlacedVertices.Count > index)
                    {
                        this.root = this.notPlacedVertices[index];
                        state = this.root.DeviceData.ConfigurationState;
                    }
                    else
                    {
                        hasFound = false;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        ///     Adds the edges of a vertex to the search tree.
        /// </summary>
        /// <param name="parentVertex">The parent vertex.</param>
        /// <param name="currentVertex">The current vertex.</param>
        private void AddEdges(DorroroVertex parentVertex, DorroroVertex currentVertex)
        {
            // parentID is reused as the ID of the vertex being expanded, and
            // CalculateNearestDifferent reads it as its stop condition.
            this.parentID = currentVertex.DeviceData.Device.DeviceID;
            foreach (KeyValuePair<double, DorroroEdge> edge in currentVertex.Edges)
            {
                if (edge.Value.Target != parentVertex)
                {
                    if (!edge.Value.Target.IsChecked)
                    {
                        edge.Value.Target.IsChecked = true;
                        this.edgeOpenList.Add(edge.Value);
                    }

                    this.currentID = edge.Value.Target.DeviceData.Device.DeviceID;
                    // Only a neighbour with another device ID triggers the walk back, even when
                    // that neighbour was already checked.
                    if (this.currentID != this.parentID)
                    {
                        this.CalculateNearestDifferent(edge.Value);
                    }
                }
            }
        }

        /// <summary>
        ///     Calculates the tree path of the edge.
        /// </summary>
        /// <param name="edge">The edge to be followed.</param>
        private void CalculateNearestDifferent(DorroroEdge edge)
        {
            DorroroEdge tempEdge = edge;
            int stepCount = 0;
            if (tempEdge != null)
            {
                this.currentID = tempEdge.Source.DeviceData.Device.DeviceID;
                stepCount++;
                // Walks back along EdgeToVertex, giving the edge's source 1, its tree parent 2 and
                // so on, and keeps the smaller of the old and new value. It stops at the first
                // vertex whose device ID equals parentID, so a source that already carries that ID
                // is left unchanged.
                while (this.currentID != this.parentID)
                {
                    tempEdge.Source.NearestDifferent = Math.Min(tempEdge.Source.NearestDifferent, stepCount);
                    tempEdge = tempEdge.Source.EdgeToVertex;

                    this.currentID = tempEdge.Source.DeviceData.Device.DeviceID;
                    stepCount++;
                }
            }
        }

        /// <summary>
        ///     Creates a topology showing the changes between the real and the snapshot devices.
        /// </summary>
        /// <param name="realDevices">The real devices.</param>
        /// <param name="realConnections">The real connections.</param>
        /// <param name="snapshotDevices">The snapshot devices</param>
        /// <param name="snapshotConnections">The snapshot connections.</param>
        /// <returns>The graph representing the changes to the device.</returns>
        public TopologyViewModel CreateTopologyWithChanges(
            IDictionary<string, ObservableCollection<DorroroVertex>> realDevices,
            IList<DorroroEdge> realConnections,
            IDictionary<string, ObservableCollection<DorroroVertex>> snapshotDevices,
            IList<DorroroEdge> snapshotConnections)
        {
            try
            {
                var graph = new DorroroGraph();

                this.createdDevices = new ObservableDictionary<IDevice, DorroroVertex>();

                // Vertices must be created before edges, because CreateEdges finds both ends of a
                // connection by vertex name in addedVertices.
                this.CreateVertices(realDevices, snapshotDevices);
                graph.AddVertexRange(this.addedVertices.Values);

                this.CreateEdges(realConnections, snapshotConnections);
                // Edges come only from addedEdges, where each link is stored once, and not from
                // the two-way lookups.
                this.AddEdgeRange(this.addedEdges.Values, graph);
                return new TopologyViewModel(graph, this.createdDevices);
            }
            catch (Exception exception)
            {
                // Any failure is shown to the user and null is returned, so callers must handle a
                // null view model.
                MessageBox.Show(exception.Message);
            }

            return null;
        }

        /// <summary>
        ///     Fills the added vertices and edges with the compare data.
        /// </summary>
        /// <param name="realDevices">The real devices.</param>
        /// <param name="snapshotDevices">The snapshot devices.</param>
        private void CreateVertices(IDictionary<string, ObservableCollection<DorroroVertex>> realDevices, IDictionary<string, ObservableCollection<DorroroVertex>> snapshotDevices)
        {
            // The lookups and the name counter start fresh on every build, so names and states
            // from an earlier comparison cannot carry over.
            this.addedVertices = new Dictionary<string, DorroroVertex>();
            this.addedEdges = new Dictionary<string, DorroroEdge>();
            this.index = 0;
            // Snapshot devices are added first as Snapshot. A real device with the same name then
            // updates that entry to Both instead of adding another one.
            foreach (KeyValuePair<string, ObservableCollection<DorroroVertex>> item in snapshotDevices)
            {
                foreach (DorroroVertex snapshotDevice in item.Value)
                {
                    this.AddVertexToDict(snapshotDevice, ComparisonDeviceEnum.Snapshot);
                }

                if (realDevices.TryGetValue(item.Key, out ObservableCollection<DorroroVertex> realValues))
                {
                    this.CompareVertexNames(realValues, item.Value);
                }
            }

            foreach (KeyValuePair<string, ObservableCollection<DorroroVertex>> item in realDevices)
            {
                // Real groups whose key does not occur in the snapshot are added as Real without
                // any name comparison.
                if (!snapshotDevices.TryGetValue(item.Key, out _))
                {
                    foreach (DorroroVertex realValues in item.Value)
                    {
                        this.AddVertexToDict(realValues, ComparisonDeviceEnum.Real);
                    }
                }
            }
        }

        /// <summary>
        ///     Compares the vertex names.
        /// </summary>
        /// <param name="realDevices">The real devices.</param>
        /// <param name="snapshotDevices">The snapshot devices.</param>
        private void CompareVertexNames(ICollection<DorroroVertex> realDevices, ICollection<DorroroVertex> snapshotDevices)
        {
            // Matches are removed from a copy, so the real collection is not changed while it is
            // being iterated.
            var notCompared = realDevices.ToList();
            string realName;
            foreach (DorroroVertex snapshotVertex in snapshotDevices)
            {
                string snapshotName = this.GetVertexName(snapshotVertex);
                foreach (DorroroVertex realVertex in realDevices)
                {
                    realName = this.GetVertexName(realVertex);
                    // Real devices in the Removed run state are never matched here, and below they
                    // are never added as Real.
                    if (!realVertex.DeviceData.Device.RunState.HasFlag(DeviceTopologyState.Removed) && realName == snapshotName)
                    {
                        this.AddVertexToDict(realVertex, snapshotVertex, ComparisonDeviceEnum.Both);
                        notCompared.Remove(realVertex);
                    }
                }
            }

            foreach (DorroroVertex realVertex in notCompared)
            {
                if (!realVertex.DeviceData.Device.RunState.HasFlag(DeviceTopologyState.Removed))
                {
                    this.AddVertexToDict(realVertex, ComparisonDeviceEnum.Real);
                }
            }
        }

        /// <summary>
        ///     Gets a clone of a vertex.
        /// </summary>
        /// <param name="oldVertex">The old vertex.</param>
        /// <param name="comparisonState">The comparison state.</param>
        /// <returns>The created vertex.</returns>
        private DorroroVertex GetNewVertex(DorroroVertex oldVertex, ComparisonDeviceEnum comparisonState)
        {
            DeviceData oldData = oldVertex.DeviceData;
            // The merged graph gets a new vertex with new DeviceData around the same device
            // object, so the vertices of the input graphs are not placed in it.
            var deviceData = new DeviceData(oldData.Device, false, false, oldData.Topology)
            {
                ComparisonState = comparisonState
            };
            return new DorroroVertex(deviceData);
        }

        /// <summary>
        ///     Adds the vertex to an dictionary.
        /// </summary>
        /// <param name="realVertex">The real vertex.</param>
        /// <param name="snapshotVertex">The snapshot vertex of the comparison.</param>
        /// <param name="comparisonState">The state for the new vertex.</param>
        private void AddVertexToDict(DorroroVertex realVertex, DorroroVertex snapshotVertex, ComparisonDeviceEnum comparisonState)
        {
            // Modules are compared first so the snapshot vertex carries the module result before
            // it is copied into the merged entry, which is keyed by the snapshot's name.
            this.CompareModules(realVertex, snapshotVertex);
            this.AddVertexToDict(snapshotVertex, comparisonState);
        }

        /// <summary>
        /// Compares the modules between the real and snapshot device.
        /// </summary>
        /// <param name="realVertex">The real vertex.</param>
        /// <param name="snapshotVertex">The snapshot vertex.</param>
        private void CompareModules(DorroroVertex realVertex, DorroroVertex snapshotVertex)
        {
            // Sorting by ModuleIndex makes the comparison slot by slot. Real modules A, B against
            // snapshot modules A, C differ at the second slot, and any difference in count differs
            // outright.
            List<IModule> realModules = realVertex.DeviceData.Device.Modules.OrderBy(p => p.ModuleIndex).ToList();
            List<IModule> snapshotModules = snapshotVertex.DeviceData.Device.Modules.OrderBy(p => p.ModuleIndex).ToList();

            snapshotVertex.DeviceData.AreModulesDifferent = false;
            if (realModules.Count != snapshotModules.Count)
            {
                snapshotVertex.DeviceData.AreModulesDifferent = true;
            }
            else
            {
                snapshotVertex.DeviceData.AreModulesDifferent = false;
                for (int i = 0; i < realModules.Count; i++)
                {
                    if (!snapshotVertex.DeviceData.AreModulesDifferent && realModules[i].ModuleIdentNumber != snapshotModules[i].ModuleIdentNumber)
                    {
                        snapshotVertex.DeviceData.AreModulesDifferent = true;
                    }
                }
            }

            // ComparisonDevice is set only when the modules differ, so the merged vertex can show
            // the real device next to the snapshot.
            if (snapshotVertex.DeviceData.AreModulesDifferent)
            {
                snapshotVertex.DeviceData.ComparisonDevice = realVertex.DeviceData.Device;
            }
        }

        /// <summary>
        ///     Checks if the dictionary contains it already before adding it.
        /// </summary>
        /// <param name="snapshotVertex">The vertex.</param>
        /// <param name="comparisonState">The state for the vertex.</param>
        private void AddVertexToDict(DorroroVertex snapshotVertex, ComparisonDeviceEnum comparisonState)
        {
            DorroroVertex tempVertex;

            DorroroVertex vertex = this.GetNewVertex(snapshotVertex, comparisonState);
            // For a device without a station name, GetVertexName sets the new vertex's state to
            // Name, replacing comparisonState. An existing entry below takes comparisonState
            // instead.
            string key = this.GetVertexName(vertex);

            // The first vertex under a name is added to the vertex dictionary and to
            // createdDevices. Later ones only update the state and module result of that entry.
            if (!this.addedVertices.TryGetValue(key, out tempVertex))
            {
                vertex.DeviceData.AreModulesDifferent = snapshotVertex.DeviceData.AreModulesDifferent;
                vertex.DeviceData.ComparisonDevice = snapshotVertex.DeviceData.ComparisonDevice;
                this.addedVertices.Add(key, vertex);
                this.createdDevices.Add(vertex.DeviceData.Device, vertex);
            }
            else
            {
                tempVertex.DeviceData.ComparisonState = comparisonState;
                tempVertex.DeviceData.AreModulesDifferent = snapshotVertex.DeviceData.AreModulesDifferent;
                tempVertex.DeviceData.ComparisonDevice = snapshotVertex.DeviceData.ComparisonDevice;
            }
        }

        /// <summary>
        ///     Gets the name of the vertex.
        /// </summary>
        /// <param name="vertex">The vertex.</param>
        /// <returns>Returns a string which is used as name.</returns>
        private string GetVertexName(DorroroVertex vertex)
        {
            string name = string.Empty;
            // The name is the station names of all interfaces, ordered by port count, followed by
            // the chassis ID. Interfaces "plcA" with 1 port and "plcB" with 2 ports on chassis "X"
            // give "plcAplcBX".
            foreach (IPnInterface pnInterface in vertex.DeviceData.Device.Interfaces.OrderBy(p => p.PortList.Count))
            {
                name += pnInterface.NameOfStation;
            }

            // Without station names the chassis ID is used and then appended again, giving "XX".
            // With no chassis ID either, a device already added keeps the counter value it was
            // added under, so its connections find its vertex; any other device takes the next
            // counter value not yet used as a key. This branch also changes the passed vertex's
            // state to Name, including vertices of the input graphs.
            if (string.IsNullOrEmpty(name))
            {
                name = vertex.DeviceData.Device.ChassisId;
                if (name.Length == 0)
                {
                    name = this.addedVertices.FirstOrDefault(p => p.Value.DeviceData.Device == vertex.DeviceData.Device).Key ?? this.index++.ToString();
                    while (this.addedVertices.TryGetValue(name, out DorroroVertex dummy) && dummy.DeviceData.Device != vertex.DeviceData.Device)
                    {
                        name = this.index++.ToString();
                    }
                }

                vertex.DeviceData.ComparisonState = ComparisonDeviceEnum.Name;
            }

            name += vertex.DeviceData.Device.ChassisId;
            return name;
        }

        /// <summary>
        ///     Creates the edges.
        /// </summary>
        /// <param name="realConnections">The real connections.</param>
        /// <param name="snapshotConnections">The configured connections.</param>
        private void CreateEdges(IList<DorroroEdge> realConnections, IList<DorroroEdge> snapshotConnections)
        {
            this.addedEdges.Clear();
            this.addedTwoWayEdges.Clear();
            this.addedSnapshotEdges.Clear();
            // Snapshot connections go first, so a real connection found in addedTwoWayEdges marks
            // the existing snapshot edge as Both instead of adding a second edge.
            this.AddEdges(snapshotConnections, false);
            this.AddEdges(realConnections, true);
        }

        /// <summary>
        ///     Adds the edges to the created device topology.
        /// </summary>
        /// <param name="realConnections">The connections.</param>
        /// <param name="isReal">If set to <c>true</c> the edges belong to the real topology.</param>
        private void AddEdges(IList<DorroroEdge> realConnections, bool isReal)
        {
            foreach (DorroroEdge connection in realConnections)
            {
                // These values reach CreateEdges(bool) through fields, so the two methods must run
                // as one step and not be interleaved with another build.
                this.sourceVertexName = this.GetVertexName(connection.Source);
                this.targetVertexName = this.GetVertexName(connection.Target);
                this.sourceName = GetEdgeName(connection.Source, connection.SourcePort);
                this.targetName = GetEdgeName(connection.Target, connection.TargetPort);

                // A connection is dropped when either end is not in the merged vertex set or its
                // port number is missing from that vertex's OrderedPortDict.
                if (this.addedVertices.TryGetValue(this.sourceVertexName, out this.source) && this.addedVertices.TryGetValue(this.targetVertexName, out this.target))
                {
                    this.sourcePortIfIndex = connection.SourcePort.PortNumber;
                    this.targetPortIfIndex = connection.TargetPort.PortNumber;

                    if (this.source.DeviceData.OrderedPortDict.TryGetValue(this.sourcePortIfIndex, out this.sourcePort)
                        && this.target.DeviceData.OrderedPortDict.TryGetValue(this.targetPortIfIndex, out this.targetPort))
                    {
                        // Keys are built in both directions, so a link recorded as A to B in one
                        // topology and B to A in the other is recognised as one link.
                        this.key = GetLongKey(this.sourceName, this.sourcePort.PortNumber, this.targetName, this.targetPort.PortNumber);
                        this.reversedKey = GetLongKey(this.targetName, this.targetPort.PortNumber, this.sourceName, this.sourcePort.PortNumber);
                        this.CreateEdges(isReal);
                    }
                }
            }
        }

        /// <summary>
        ///     Creates the edges.
        /// </summary>
        /// <param name="isReal">True means that it is a real device.</param>
        private void CreateEdges(bool isReal)
        {
            if (!this.addedTwoWayEdges.TryGetValue(this.key, out this.edge))
            {
                if (!isReal)
                {
                    this.edge = new DorroroEdge(this.source, this.sourcePort, this.target, this.targetPort, ComparisonDeviceEnum.Snapshot);
                    // A snapshot edge goes into addedEdges under one key only, so the graph gets
                    // it once, while both lookups hold it under both directions.
                    this.addedEdges.Add(this.key, this.edge);
                    this.addedTwoWayEdges.Add(this.key, this.edge);
                    this.addedTwoWayEdges[this.reversedKey] = this.edge;
                    this.addedSnapshotEdges.Add(this.key, this.edge);
                    this.addedSnapshotEdges[this.reversedKey] = this.edge;
                }
                else
                {
                    // Real edges are not registered in addedTwoWayEdges, so only snapshot edges
                    // can be upgraded to Both.
                    this.edge = new DorroroEdge(this.source, this.sourcePort, this.target, this.targetPort, ComparisonDeviceEnum.Real);
                    this.addedEdges[this.key] = this.edge;
                }
            }
            else
            {
                // The edge object is shared by both keys, so the state change applies whichever
                // direction matched.
                this.edge.ComparisonState = ComparisonDeviceEnum.Both;
            }

            if (isReal && this.edge.ComparisonState != ComparisonDeviceEnum.Both)
            {
                if (this.addedSnapshotEdges.TryGetValue(this.key, out this.snapshotEdge))
                {
                    this.snapshotEdge.IsSnapshotEdge = true;
                    this.edge.SnapshotEdge = this.snapshotEdge;
                }
            }
        }

        /// <summary>
        ///     Gets the name of one end of an edge.
        /// </summary>
        /// <param name="sourceOrTarget">The source or target vertex regarding this edge.</param>
        /// <param name="portData">The source or target port data.</param>
        /// <returns>A string representing the edge.</returns>
        private static string GetEdgeName(DorroroVertex sourceOrTarget, PortData portData)
        {
            // The end is named after the interface that owns the port: its station name, or its
            // MAC when that is empty, followed by the MAC. Without such an interface, the device
            // station name or chassis ID is used, followed by the chassis ID. These names differ
            // from GetVertexName, which joins every interface.
            IPnInterface priorPnInterface = sourceOrTarget.DeviceData.Device.Interfaces.FirstOrDefault(p => p.PortList.Any(w => w == portData.Port));
            string name = string.Empty;
            if (priorPnInterface != null)
            {
                name = priorPnInterface.NameOfStation;
                if (name.Length == 0)
                {
                    name = priorPnInterface.MAC;
                }

                name += priorPnInterface.MAC;
            }
            else
            {
                name = sourceOrTarget.DeviceData.Device.NameOfStation;
                if (name.Length == 0)
                {
                    name = sourceOrTarget.DeviceData.Device.ChassisId;
                }

                name += sourceOrTarget.DeviceData.Device.ChassisId;
            }

            return name;
        }

        /// <summary>
        ///     Gets the long unique key of an edge.
        /// </summary>
        /// <param name="sourceName">The name of the source.</param>
        /// <param name="sourcePort">The source port number.</param>
        /// <param name="targetName">The name of the target.</param>
        /// <param name="targetPort">The target port number.</param>
        /// <returns>The key as string.</returns>
        private static string GetLongKey(string sourceName, int sourcePort, string targetName, int targetPort)
        {
            // Example: ("swA", 1, "swB", 3) gives "swA_1@swB_3", and the reversed key is
            // "swB_3@swA_1".
            var firstKey = sourceName + "_" + sourcePort;
            var secondKey = targetName + "_" + targetPort;
            return firstKey + "@" + secondKey;
        }

        /// <summary>
        ///     Adds the edge range to the graph.
        /// </summary>
        /// <param name="edges">The edges to be added.</param>
        /// <param name="graph">The graph.</param>
        private void AddEdgeRange(IEnumerable<DorroroEdge> edges, DorroroGraph graph)
        {
            foreach (DorroroEdge edge in edges)
            {
                this.AddEdge(edge, graph);
            }
        }

        /// <summary>
        ///     Adds the edge to the graph.
        /// </summary>
        /// <param name="edge">The edge to be added.</param>
        /// <param name="graph">The graph.</param>
        private void AddEdge(DorroroEdge edge, DorroroGraph graph)
        {
            try
            {
                // An edge for which the graph raises KeyNotFoundException is left out, and the
                // remaining edges are still added.
                graph.AddEdge(edge);
            }
            catch (KeyNotFoundException)
            {
            }
        }

        #region IDisposable Support

        /// <summary>
        ///     Disposes the instance.
        /// </summary>
        public void Dispose()
        {
            // Nothing held here needs releasing; Dispose(bool) is the hook where a subclass
            // releases its own resources.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///     Disposes the instance.
        /// </summary>
        /// <param name="disposing">for disposing.</param>
        protected virtual void Dispose(bool disposing)
        {
        }

        #endregion
    }
}
