/*
 * Compares a scanned network topology with a configured or snapshot one and builds views of the
 * differences. CompareConnections flags the ports of one highlighted device whose links differ
 * from its configured counterpart. OrderPossibleMatches scores candidate devices against a
 * selected one by walking both neighbourhoods in step, then ranks them. CalculateNearestDifferent
 * runs a depth-first traversal over each graph to set NearestDifferent. CreateTopologyWithChanges
 * merges real and snapshot devices and links into a new graph in which each vertex and edge is
 * tagged Real, Snapshot or Both. The many instance fields are per-call working state shared
 * between helpers, so one call must finish before another starts on the same instance.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Dorroro.Domain;
using Dorroro.Gui.Common.Controls;
using Dorroro.TopologyControl.CustomGraph;
using Dorroro.TopologyControl.DeviceEncapsulations;
using Dorroro.TopologyControl.Enums;
using Dorroro.TopologyControl.ViewModels;

#endregion

namespace Dorroro.TopologyControl.Helpers
{
    /// <summary>
    /// Vertices must be created before edges, because CreateEdges finds each edge's endpoints in
    /// addedVertices by the name GetVertexName gives them.
    /// </summary>
    public class TopologyComparison : IDisposable
    {
        /// <summary>
        /// Vertex chosen by FindRoot where the current traversal starts.
        /// </summary>
        private DorroroVertex root;
        /// <summary>
        /// Device IDs shared between AddEdges(parent, current) and CalculateNearestDifferent(edge);
        /// AddEdges sets parentID to the current vertex's ID, and the walk-back loop stops when it
        /// meets that ID.
        /// </summary>
        private int parentID;
        private int currentID;
        /// <summary>
        /// Cleared and then set to the configured graph's last root by CalculateNearestDifferent.
        /// </summary>
        private DorroroVertex configuredRoot;


        /// <summary>
        /// Vertices that have edges and have not been reached yet, sorted so the most connected
        /// come first; FindRoot picks roots from here and the traversal removes what it reaches.
        /// </summary>
        private List<DorroroVertex> notPlacedVertices = new List<DorroroVertex>();

        /// <summary>
        /// Used as a stack: the last edge added is taken first, so the traversal goes depth-first.
        /// </summary>
        private readonly List<DorroroEdge> edgeOpenList = new List<DorroroEdge>();

        private readonly Random rand = new Random();
        /// <summary>
        /// Random stamp for one CompareEdges run; a vertex whose ComparisonKey equals it counts as
        /// already visited, so no flags need resetting between runs.
        /// </summary>
        private int checkedKey;


        /// <summary>
        /// Merged vertices keyed by GetVertexName; rebuilt in CreateVertices.
        /// </summary>
        private Dictionary<string, DorroroVertex> addedVertices = new Dictionary<string, DorroroVertex>();
        /// <summary>
        /// Merged edges keyed by GetLongKey in the source-to-target direction.
        /// </summary>
        private Dictionary<string, DorroroEdge> addedEdges = new Dictionary<string, DorroroEdge>();
        /// <summary>
        /// Snapshot edges stored under both their forward and reversed keys, so a real link
        /// reported from either end finds its snapshot counterpart.
        /// </summary>
        private readonly Dictionary<string, DorroroEdge> addedTwoWayEdges = new Dictionary<string, DorroroEdge>();
        private readonly Dictionary<string, DorroroEdge> addedSnapshotEdges = new Dictionary<string, DorroroEdge>();
        /// <summary>
        /// Working values for the connection being processed, filled by AddEdges(IEnumerable, bool)
        /// and read by CreateEdges(bool).
        /// </summary>
        private string sourceVertexName;
        private string targetVertexName;

        private string sourceName;
        private string targetName;
        private int sourcePortIfIndex;
        private int targetPortIfIndex;
        private string key;
        private string reversedKey;
        private DorroroVertex source;
        private DorroroVertex target;
        private PortData sourcePort;
        private PortData targetPort;
        private DorroroEdge edge;
        private DorroroEdge snapshotEdge;
        /// <summary>
        /// Running counter for the numeric fallback names in GetVertexName; reset at the start of
        /// each CreateVertices.
        /// </summary>
        private int index;

        /// <summary>
        /// Maps each device to its merged vertex; handed to the resulting TopologyViewModel.
        /// </summary>
        private ObservableDictionary<IDevice, DorroroVertex> createdDevices;

        /// <summary>
        /// Reuses the caller's collection: the flags left on the previous result are cleared first,
        /// then the collection is emptied and filled again for the new pair of vertices.
        /// </summary>
        public ICollection<PortData> CompareConnections(DorroroVertex highlightedVertex, DorroroVertex highlightedVertexConfigured, ICollection<PortData> differentPorts)
        {
            // Without this loop, ports from the previous highlight would stay marked after they
            // leave the collection.
            foreach (var port in differentPorts)
            {
                port.IsDifferent = false;
            }
            differentPorts.Clear();
            ComparePortsAndTargetsOfEdges(highlightedVertex, highlightedVertexConfigured, differentPorts);
            return differentPorts;
        }

        /// <summary>
        /// Each real edge's source port starts out flagged and is unflagged when any configured
        /// edge leaves from the same source port index towards a device of the same DeviceType;
        /// such a match then flags the real target port if the target port indices differ. Example:
        /// real port 2 to a switch port 5, configured port 2 to a switch port 7, leaves source port
        /// 2 clear and flags target port 5. Nothing happens when either vertex is null.
        /// </summary>
        public static void ComparePortsAndTargetsOfEdges(DorroroVertex highlightedVertex, DorroroVertex highlightedVertexConfigured, ICollection<PortData> differentPorts)
        {
            if (highlightedVertexConfigured != null && highlightedVertex != null)
            {
                if (highlightedVertex.Edges.Count > 0)
                {
                    foreach (var highlightedEdge in highlightedVertex.Edges)
                    {
                        var sourcePort = highlightedEdge.Value.SourcePort;
                        var targetPort = highlightedEdge.Value.TargetPort;
                        int sourcePortIndex1 = highlightedEdge.Value.SourcePortIndex;
                        int targetPortIndex1 = highlightedEdge.Value.TargetPortIndex;
                        string target1DeviceType = highlightedEdge.Value.Target.DeviceData.Device.DeviceType;
                        // Assumed different until a configured edge proves otherwise below.
                        sourcePort.IsDifferent = true;
                        differentPorts.Add(sourcePort);
                        if (highlightedVertexConfigured.Edges.Count > 0)
                        {
                            foreach (var configuredEdge in highlightedVertexConfigured.Edges)
                            {
                                int sourcePortIndex2 = configuredEdge.Value.SourcePortIndex;
                                int targetPortIndex2 = configuredEdge.Value.TargetPortIndex;
                                string target2DeviceType = configuredEdge.Value.Target.DeviceData.Device.DeviceType;

                                // Devices are matched by type only, not identity, so any
                                // configured neighbour of that type on the same source port
                                // counts.
                                if (target1DeviceType == target2DeviceType && sourcePortIndex1 == sourcePortIndex2)
                                {
                                    sourcePort.IsDifferent = false;
                                    differentPorts.Remove(sourcePort);
                                    if (targetPortIndex1 != targetPortIndex2)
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
        /// Scores every candidate, then returns them best first with their rank written into
        /// DeviceOption.
        /// </summary>
        public ObservableCollection<DorroroVertex> OrderPossibleMatches(DorroroVertex selectedVertex, IEnumerable<DorroroVertex> possibleMatchesList)
        {
            DeterminePrioritiesOfMatches(selectedVertex, possibleMatchesList);
            return OrderMatches(possibleMatchesList);
        }

        /// <summary>
        /// Priority is rebuilt from zero: one point per matched edge found by CompareEdges, one for
        /// an equal port count and two for an equal NearestDifferent. Example: three matched edges,
        /// the same port count and the same NearestDifferent give 3 + 1 + 2 = 6.
        /// </summary>
        private void DeterminePrioritiesOfMatches(DorroroVertex selectedVertex, IEnumerable<DorroroVertex> possibleMatchesList)
        {
            foreach (DorroroVertex variant in possibleMatchesList)
            {
                //Priorität bestimmen
                variant.DeviceData.DeviceOptionPriority = 0;
                // A selected vertex without edges cannot gain edge points, so the walk is skipped.
                if (selectedVertex.Edges.Count > 0)
                {
                    CompareEdges(selectedVertex, variant);
                }

                if (variant.DeviceData.Device.PortList.Count() == selectedVertex.DeviceData.Device.PortList.Count())
                {
                    variant.DeviceData.DeviceOptionPriority++;
                }
                if (variant.NearestDifferent == selectedVertex.NearestDifferent)
                {
                    variant.DeviceData.DeviceOptionPriority += 2;
                }
            }
        }

        private static ObservableCollection<DorroroVertex> OrderMatches(IEnumerable<DorroroVertex> possibleMatchesList)
        {
            // OrderByDescending is a stable sort, so candidates with equal priority keep their
            // input order.
            var checkingList = possibleMatchesList.OrderByDescending(p => p.DeviceData.DeviceOptionPriority);

            var checkingListCollection = new ObservableCollection<DorroroVertex>();
            var index = 0;
            foreach (var vertex in checkingList)
            {
                index++;
                // Ranks are 1-based text: the best candidate gets "1", the next "2", and so on.
                vertex.DeviceData.DeviceOption = index.ToString();
                checkingListCollection.Add(vertex);
            }

            return checkingListCollection;
        }

        /// <summary>
        /// Walks outward from both vertices in step, breadth by breadth. edges1 and edges2 map a
        /// vertex from the selected side to the not yet visited edges leaving the vertex at that
        /// position on each side. Each pair of edges with equal comparison keys adds a point and
        /// extends both walks from the matched target.
        /// </summary>
        private void CompareEdges(DorroroVertex selectedVertex, DorroroVertex matchVertex)
        {
            string key1;
            string key2;

            IDictionary<DorroroVertex, List<DorroroEdge>> edges1 = new Dictionary<DorroroVertex, List<DorroroEdge>>();
            IDictionary<DorroroVertex, List<DorroroEdge>> edges2 = new Dictionary<DorroroVertex, List<DorroroEdge>>();

            // Seeds the weights that AddEdges halves at each hop.
            selectedVertex.Weight = 1;
            matchVertex.Weight = 1;

            // A fresh stamp lets vertices marked in earlier runs count as unvisited again.
            checkedKey = rand.Next();
            AddEdges(edges1, selectedVertex, selectedVertex, selectedVertex);
            AddEdges(edges2, selectedVertex, matchVertex, matchVertex);

            // The walk ends as soon as either side has nothing left to compare.
            while (edges1.Count > 0 && edges2.Count > 0)
            {
                List<DorroroEdge> list2;
                var vertex = edges1.Keys.First();

                var list1 = edges1[vertex];
                // If the match side has no entry at this position, the selected side's entry is
                // simply dropped below.
                if (edges2.TryGetValue(vertex, out list2))
                {
                    while (list1.Count > 0)
                    {
                        var connection1 = list1.First();
                        key1 = GetComparisonKey(connection1);
                        foreach (var connection2 in list2)
                        {

                            key2 = GetComparisonKey(connection2);

                            // Keys match when both edges lead to a device with the same DeviceID
                            // through the same port pair, for example "17@2@1" on both sides.
                            if (key1 == key2)
                            {
                                var portCompKey2 = GetComparisonPortKey(connection2);
                                var portCompKey1 = GetComparisonPortKey(connection1);

                                matchVertex.DeviceData.DeviceOptionPriority += 1;
                                // Both expansions are keyed by connection1.Target, so the next
                                // pass finds the two lists under the same vertex.
                                AddEdges(edges1, connection1.Target, connection1.Source, connection1.Target);
                                AddEdges(edges2, connection1.Target, connection2.Source, connection2.Target);
                            }
                        }
                        // Removing the head edge is what ends the inner loop.
                        list1.Remove(connection1);
                    }
                    edges2.Remove(vertex);
                }

                edges1.Remove(vertex);
            }
        }

        /// <summary>
        /// Replaces any list stored under key with the edges of current that do not lead back to
        /// parent or to a vertex already stamped in this run. Each target is stamped, so it is
        /// reached at most once per comparison, and gets half of current's weight: 1, then 0.5,
        /// then 0.25.
        /// </summary>
        private void AddEdges(IDictionary<DorroroVertex, List<DorroroEdge>> edges, DorroroVertex key, DorroroVertex parent, DorroroVertex current)
        {
            const double factor = 0.5;
            List<DorroroEdge> ordered = new List<DorroroEdge>();
            // The entry is stored even when empty, so CompareEdges still consumes and removes it.
            edges[key] = ordered;
            if (current.Edges.Count > 0)
            {
                foreach (var item in current.Edges)
                {
                    if (item.Value.Target != parent && item.Value.Target.ComparisonKey != checkedKey)
                    {
                        item.Value.Target.Weight = current.Weight * factor;
                        ordered.Add(item.Value);
                        item.Value.Target.ComparisonKey = checkedKey;
                    }
                }
            }
        }

        /// <summary>
        /// Target DeviceID, target port number and source port number joined by "@"; the source
        /// device is not part of the key.
        /// </summary>
        private static string GetComparisonKey(DorroroEdge connection)
        {
            // Key = TargetVertex + TargetPort + SourcePort
            var targetName = connection.Target.DeviceData.Device.DeviceID.ToString();
            var port1 = connection.TargetPort.PortNumber;
            var port2 = connection.SourcePort.PortNumber;
            return targetName + @"@" + port1 + @"@" + port2;
        }

        /// <summary>
        /// Target and source port numbers only, joined by "@", for example "5@2".
        /// </summary>
        private static string GetComparisonPortKey(DorroroEdge connection)
        {
            var port1 = connection.TargetPort.PortNumber;
            var port2 = connection.SourcePort.PortNumber;
            return port1 + @"@" + port2;
        }

        /// <summary>
        /// The configured graph is traversed first, so configuredRoot holds the last root picked
        /// there before the real graph is traversed.
        /// </summary>
        public void CalculateNearestDifferent(DorroroGraph realGraph, DorroroGraph configuredGraph)
        {
            configuredRoot = null;
            FindNearestDifferent(configuredGraph);
            configuredRoot = root;
            FindNearestDifferent(realGraph);
        }

        private void FindNearestDifferent(DorroroGraph graph)
        {
            // Only vertices with edges take part; sorting by edge count makes FindRoot prefer the
            // most connected ones.
            notPlacedVertices = graph.Vertices.Where(v => v.Edges.Count > 0).OrderByDescending(v => v.Edges.Count).ToList();
            foreach (var vertex in notPlacedVertices)
            {
                vertex.ResetComparison();
            }
            // Each pass covers the vertices reachable from one root; FindRoot returns false once
            // every vertex with edges has been placed.
            while (FindRoot())
            {
                notPlacedVertices.Remove(root);
                root.IsChecked = true;
                root.NearestDifferent = 1;
                // Marking the root's neighbours checked before they are pushed keeps AddEdges from
                // pushing them a second time.
                foreach (var edge in root.Edges)
                {
                    edge.Value.Target.IsChecked = true;
                    edgeOpenList.Add(edge.Value);
                }

                while (edgeOpenList.Count > 0)
                {
                    var edge = edgeOpenList[edgeOpenList.Count - 1];
                    var parentVertex = edge.Source;
                    var currentVertex = edge.Target;
                    parentID = parentVertex.DeviceData.Device.DeviceID;
                    currentID = currentVertex.DeviceData.Device.DeviceID;
                    // NearestDifferent counts how many vertices in a row along the traversal path
                    // share a DeviceID. Example: root A with ID 5 gets 1, neighbour B with ID 5
                    // gets 2, C with ID 5 gets 3, D with ID 9 starts again at 1.
                    if (parentID == currentID)
                    {
                        currentVertex.NearestDifferent = parentVertex.NearestDifferent + 1;
                    }
                    else
                    {
                        currentVertex.NearestDifferent = 1;
                    }

                    currentVertex.IsChecked = true;
                    // Back-pointer to the edge this vertex was reached by;
                    // CalculateNearestDifferent(edge) follows these pointers towards the root.
                    currentVertex.EdgeToVertex = edge;
                    notPlacedVertices.Remove(currentVertex);
                    edgeOpenList.Remove(edge);
                    // Pushes the current vertex's unvisited neighbours, so the loop continues
                    // below it before returning to older edges.
                    AddEdges(parentVertex, currentVertex);
                }
            }
        }

        /// <summary>
        /// Picks the first unplaced vertex whose ConfigurationState is neither RealOnly nor
        /// ProjectedOnly. If no such vertex exists, the loop stops on the last vertex in the list.
        /// Example: [A RealOnly, B ProjectedOnly, C Both] picks C; [A RealOnly, B ProjectedOnly]
        /// picks B. Returns true whenever any vertex is left.
        /// </summary>
        private bool FindRoot()
        {
            if (notPlacedVertices.Count > 0)
            {
                int count = 0;
                var first = true;
                root = notPlacedVertices[0];
                var state = root.DeviceData.ConfigurationState;
                while (first && (state == DeviceConfigState.RealOnly || state == DeviceConfigState.ProjectedOnly))
                {
                    count++;
                    if (notPlacedVertices.Count > count)
                    {
                        root = notPlacedVertices[count];
                        state = root.DeviceData.ConfigurationState;
                    }
                    else
                    {
                        first = false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The neighbour that leads back to parentVertex is skipped. Unchecked neighbours are
        /// marked and pushed, and each neighbour with a DeviceID different from the current
        /// vertex's triggers the walk back through CalculateNearestDifferent.
        /// </summary>
        private void AddEdges(DorroroVertex parentVertex, DorroroVertex currentVertex)
        {
            // Reference ID that the walk in CalculateNearestDifferent stops at.
            parentID = currentVertex.DeviceData.Device.DeviceID;
            foreach (var edge in currentVertex.Edges)
            {
                if (edge.Value.Target != parentVertex)
                {
                    if (!edge.Value.Target.IsChecked)
                    {
                        edge.Value.Target.IsChecked = true;
                        edgeOpenList.Add(edge.Value);
                    }

                    currentID = edge.Value.Target.DeviceData.Device.DeviceID;
                    if (currentID != parentID)
                    {
                        CalculateNearestDifferent(edge.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Starting at the edge's source with weight 1, steps back through EdgeToVertex while the
        /// source's DeviceID differs from parentID. At each step it lowers NearestDifferent to the
        /// hop count if that is smaller, then adds one to the weight.
        /// </summary>
        private void CalculateNearestDifferent(DorroroEdge edge)
        {
            var currentEdge = edge;
            var weight = 0;
            if (currentEdge != null)
            {
                currentID = currentEdge.Source.DeviceData.Device.DeviceID;
                weight++;
                while (currentID != parentID)
                {
                    currentEdge.Source.NearestDifferent = Math.Min(currentEdge.Source.NearestDifferent, weight);
                    currentEdge = currentEdge.Source.EdgeToVertex;
                    currentID = currentEdge.Source.DeviceData.Device.DeviceID;
                    weight++;
                }
            }
        }

        /// <summary>
        /// Builds a new graph from copies of both sides' vertices and edges. Any exception is shown
        /// in a message box and null is returned instead of a view model.
        /// </summary>
        public TopologyViewModel CreateTopologyWithChanges(IDictionary<string, ObservableCollection<DorroroVertex>> realDevices, List<DorroroEdge> realConnections, IDictionary<string, ObservableCollection<DorroroVertex>> snapshotDevices, List<DorroroEdge> snapshotConnections)
        {
            try
            {
                var currentGraphCopy = new DorroroGraph();
                // A fresh map per call, so devices from an earlier comparison do not carry over
                // into the new view model.
                createdDevices = new ObservableDictionary<IDevice, DorroroVertex>();

                CreateVertices(realDevices, snapshotDevices);

                // Vertices must be in the graph before edges are added, since AddEdge quietly
                // drops edges it cannot place.
                currentGraphCopy.AddVertexRange(addedVertices.Values);
                CreateEdges(realConnections, snapshotConnections);
                AddEdgeRange(addedEdges.Values, currentGraphCopy);
                return new TopologyViewModel(currentGraphCopy, createdDevices);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return null;
        }

        private void CreateVertices(IDictionary<string, ObservableCollection<DorroroVertex>> realDevices, IDictionary<string, ObservableCollection<DorroroVertex>> snapshotDevices)
        {
            // Resets the per-call state; index restarts so fallback names begin again at "0".
            addedVertices = new Dictionary<string, DorroroVertex>();
            addedEdges = new Dictionary<string, DorroroEdge>();
            index = 0;

            ObservableCollection<DorroroVertex> vertices1;
            ObservableCollection<DorroroVertex> vertices2;

            //Collect snapshot devices
            //Compare real-snapshot devices
            foreach (var snapshotDeviceEntry in snapshotDevices)
            {
                foreach (var vertex in snapshotDeviceEntry.Value)
                {
                    // Snapshot devices are added first; later calls with the same name update the
                    // stored vertex instead of adding a new one.
                    AddVertexToDict(vertex, ComparisonDeviceEnum.Snapshot);
                }

                if (realDevices.TryGetValue(snapshotDeviceEntry.Key, out vertices1))
                {
                    CompareVertexNames(vertices1, snapshotDeviceEntry.Value);
                }
            }
            //Compare snapshot-real devices
            foreach (var realDeviceEntry in realDevices)
            {
                // Real groups with a matching snapshot key were handled in CompareVertexNames;
                // only groups missing from the snapshot are added here, all as Real.
                if (!snapshotDevices.TryGetValue(realDeviceEntry.Key, out vertices2))
                {
                    foreach (var vertex in realDeviceEntry.Value)
                    {
                        AddVertexToDict(vertex, ComparisonDeviceEnum.Real);
                    }
                }
            }
        }

        /// <summary>
        /// Pairs real and snapshot devices of one group by vertex name: each pair is tagged Both
        /// after its modules are compared, and real devices left unpaired are added as Real. Real
        /// devices whose RunState has the Blink flag are never paired or added.
        /// </summary>
        private void CompareVertexNames(ICollection<DorroroVertex> realDevices, ICollection<DorroroVertex> snapshotDevices)
        {
            var realVertices = realDevices.ToList();
            string realVertexName;
            string snapshotVertexName;
            foreach (var vertex2 in snapshotDevices)
            {
                snapshotVertexName = GetVertexName(vertex2);
                foreach (var vertex1 in realDevices)
                {
                    realVertexName = GetVertexName(vertex1);

                    if (!vertex1.DeviceData.Device.RunState.HasFlag(DeviceTopologyState.Blink) && realVertexName == snapshotVertexName)
                    {
                        AddVertexToDict(vertex1, vertex2, ComparisonDeviceEnum.Both);
                        // Working on a copy lets the outer loops keep enumerating realDevices
                        // while matched devices are removed.
                        realVertices.Remove(vertex1);
                    }
                }
            }

            foreach (var vertex in realVertices)
            {
                if (!vertex.DeviceData.Device.RunState.HasFlag(DeviceTopologyState.Blink))
                {
                    AddVertexToDict(vertex, ComparisonDeviceEnum.Real);
                }
            }
        }

        /// <summary>
        /// The copy wraps the same device object in new DeviceData carrying the given comparison
        /// state, so the merged graph does not share DeviceData with the source graphs.
        /// </summary>
        private DorroroVertex GetNewVertex(DorroroVertex oldVertex, ComparisonDeviceEnum comparisonState)
        {
            var device = oldVertex.DeviceData;
            return new DorroroVertex(new DeviceData(device.Device, false, false, device.Topology) { ComparisonState = comparisonState });
        }

        private void AddVertexToDict(DorroroVertex realVertex, DorroroVertex snapshotVertex, ComparisonDeviceEnum comparisonState)
        {
            // Modules are compared first because AddVertexToDict copies the flags that
            // CompareModules sets on the snapshot vertex.
            CompareModules(realVertex, snapshotVertex);
            AddVertexToDict(snapshotVertex, comparisonState);
        }

        /// <summary>
        /// Modules are sorted by ModuleIndex and compared position by position on
        /// ModuleIdentNumber; a different count alone marks them different. Example: real modules
        /// X, Y against snapshot X, Z differ at the second position. ComparisonDevice is set to the
        /// real device only when they differ.
        /// </summary>
        private void CompareModules(DorroroVertex realVertex, DorroroVertex snapshotVertex)
        {
            var realOrderedModules = realVertex.DeviceData.Device.Modules.OrderBy(p => p.ModuleIndex).ToList();
            var snapshotOrderedModules = snapshotVertex.DeviceData.Device.Modules.OrderBy(p => p.ModuleIndex).ToList();
            snapshotVertex.DeviceData.AreModulesDifferent = false;
            if (realOrderedModules.Count() != snapshotOrderedModules.Count())
            {
                snapshotVertex.DeviceData.AreModulesDifferent = true;
            }
            else
            {
                snapshotVertex.DeviceData.AreModulesDifferent = false;
                for (int index = 0; index < realOrderedModules.Count(); index++)
                {
                    if (!snapshotVertex.DeviceData.AreModulesDifferent && realOrderedModules[index].ModuleIdentNumber != snapshotOrderedModules[index].ModuleIdentNumber)
                    {
                        snapshotVertex.DeviceData.AreModulesDifferent = true;
                    }
                }
            }

            if (snapshotVertex.DeviceData.AreModulesDifferent)
            {
                snapshotVertex.DeviceData.ComparisonDevice = realVertex.DeviceData.Device;
            }
        }

        /// <summary>
        /// A new name stores the copy and registers its device. A name already present updates the
        /// stored vertex's state and module data, and the copy is discarded.
        /// </summary>
        private void AddVertexToDict(DorroroVertex snapshotVertex, ComparisonDeviceEnum comparisonState)
        {
            DorroroVertex otherVertex;
            var newVertex = GetNewVertex(snapshotVertex, comparisonState);

            // GetVertexName sets the copy's state to Name when the device has no station names, so
            // such a vertex is stored with Name rather than comparisonState.
            var name = GetVertexName(newVertex);

            if (!addedVertices.TryGetValue(name, out otherVertex))
            {
                newVertex.DeviceData.AreModulesDifferent = snapshotVertex.DeviceData.AreModulesDifferent;
                newVertex.DeviceData.ComparisonDevice = snapshotVertex.DeviceData.ComparisonDevice;
                addedVertices.Add(name, newVertex);
                createdDevices.Add(newVertex.DeviceData.Device, newVertex);
            }
            else
            {
                otherVertex.DeviceData.ComparisonState = comparisonState;
                otherVertex.DeviceData.AreModulesDifferent = snapshotVertex.DeviceData.AreModulesDifferent;
                otherVertex.DeviceData.ComparisonDevice = snapshotVertex.DeviceData.ComparisonDevice;
            }
        }

        /// <summary>
        /// The name is the station names of all interfaces, ordered by port count, followed by
        /// ChassisId. Without station names it is the ChassisId twice, or, if that is empty too, the
        /// running number the device was added under, or for a device not yet added a running
        /// number not yet used as a key, such as "0" or "1".
        /// </summary>
        private string GetVertexName(DorroroVertex vertex)
        {
            DorroroVertex existingVertex;
            var name = string.Empty;

            foreach (var pnInterface in vertex.DeviceData.Device.Interfaces.OrderBy(p => p.PortList.Count))
            {
                name += pnInterface.NameOfStation;
            }
            if (string.IsNullOrEmpty(name))
            {
                name = vertex.DeviceData.Device.ChassisId;
                if (name.Length == 0)
                {
                    // Reusing the key of a vertex already stored for the same device object keeps
                    // the name stable across calls; this is how CreateEdges finds the copies from
                    // the original edge endpoints, which share the device.
                    name = addedVertices.FirstOrDefault(p => p.Value.DeviceData.Device == vertex.DeviceData.Device).Key ?? (index++).ToString();
                    // Skips numbers already used as keys by other devices.
                    while (addedVertices.TryGetValue(name, out existingVertex) && existingVertex.DeviceData.Device != vertex.DeviceData.Device)
                    {
                        name = (index++).ToString();
                    }
                }
                // Side effect on the vertex passed in, including the original endpoints that
                // CreateEdges names.
                vertex.DeviceData.ComparisonState = ComparisonDeviceEnum.Name;
            }
            name += vertex.DeviceData.Device.ChassisId;
            return name;
        }

        /// <summary>
        /// Snapshot edges go in first so that each real edge can be checked against them in either
        /// direction.
        /// </summary>
        private void CreateEdges(IList<DorroroEdge> realConnections, IList<DorroroEdge> snapshotConnections)
        {
            addedEdges.Clear();
            addedTwoWayEdges.Clear();
            addedSnapshotEdges.Clear();
            AddEdges(snapshotConnections, false);
            AddEdges(realConnections, true);
        }

        /// <summary>
        /// For each connection, resolves both endpoints to merged vertices by name and both ports
        /// by port number in OrderedPortDict. A connection is skipped if any of the four lookups
        /// fails.
        /// </summary>
        private void AddEdges(IEnumerable<DorroroEdge> realConnections, bool isReal)
        {
            foreach (var connection in realConnections)
            {
                sourceVertexName = GetVertexName(connection.Source);
                targetVertexName = GetVertexName(connection.Target);

                // Edge names come from the interface that owns the port, not from the vertex name.
                sourceName = GetEdgeName(connection.Source, connection.SourcePort);
                targetName = GetEdgeName(connection.Target, connection.TargetPort);
                if (addedVertices.TryGetValue(sourceVertexName, out source) && addedVertices.TryGetValue(targetVertexName, out target))
                {
                    sourcePortIfIndex = connection.SourcePort.PortNumber;
                    targetPortIfIndex = connection.TargetPort.PortNumber;
                    if (source.DeviceData.OrderedPortDict.TryGetValue(sourcePortIfIndex, out sourcePort) && target.DeviceData.OrderedPortDict.TryGetValue(targetPortIfIndex, out targetPort))
                    {
                        // Example: names "nA" and "nB" with ports 2 and 5 give key "nA_2@nB_5" and
                        // reversedKey "nB_5@nA_2".
                        key = GetLongKey(sourceName, sourcePort.PortNumber, targetName, targetPort.PortNumber);
                        reversedKey = GetLongKey(targetName, targetPort.PortNumber, sourceName, sourcePort.PortNumber);
                        CreateEdges(isReal);
                    }
                }
            }
        }

        /// <summary>
        /// A key already in addedTwoWayEdges under either direction marks the stored edge Both.
        /// Otherwise a snapshot connection creates a Snapshot edge and a real connection creates a
        /// Real edge. A repeated real key replaces the earlier edge in addedEdges through the
        /// indexer.
        /// </summary>
        private void CreateEdges(bool isReal)
        {
            if (!addedTwoWayEdges.TryGetValue(key, out edge))
            {
                if (!isReal)
                {
                    edge = new DorroroEdge(source, sourcePort, target, targetPort, ComparisonDeviceEnum.Snapshot);
                    addedEdges.Add(key, edge);
                    addedTwoWayEdges.Add(key, edge);
                    // The indexer tolerates a reversed key that is already present, where Add
                    // would throw.
                    addedTwoWayEdges[reversedKey] = edge;
                    addedSnapshotEdges.Add(key, edge);
                    addedSnapshotEdges[reversedKey] = edge;
                }
                else
                {
                    edge = new DorroroEdge(source, sourcePort, target, targetPort, ComparisonDeviceEnum.Real);
                    addedEdges[key] = edge;
                }
            }
            else
            {
                edge.ComparisonState = ComparisonDeviceEnum.Both;
            }

            if (isReal && edge.ComparisonState != ComparisonDeviceEnum.Both)
            {
                if (addedSnapshotEdges.TryGetValue(key, out snapshotEdge))
                {
                    snapshotEdge.IsSnapshotEdge = true;
                    edge.SnapshotEdge = snapshotEdge;
                }
            }
        }

        /// <summary>
        /// Uses the station name of the interface that owns the port followed by its MAC, or the
        /// MAC twice if the station name is empty. Without such an interface it uses the device
        /// name followed by the ChassisId, or the ChassisId twice.
        /// </summary>
        private static string GetEdgeName(DorroroVertex sourceOrTarget, PortData portData)
        {
            var pnInterface = sourceOrTarget.DeviceData.Device.Interfaces.FirstOrDefault(p => p.PortList.Any(w => w == portData.Port));
            var name = string.Empty;
            if (pnInterface != null)
            {
                name = pnInterface.NameOfStation;
                if (name.Length == 0)
                {
                    name = pnInterface.MAC;
                }
                name += pnInterface.MAC;
            }
            else
            {
                name = sourceOrTarget.DeviceData.Device.DeviceName;
                if (name.Length == 0)
                {
                    name = sourceOrTarget.DeviceData.Device.ChassisId;
                }
                name += sourceOrTarget.DeviceData.Device.ChassisId;
            }

            return name;
        }

        /// <summary>
        /// Joins each side as name_port, then both sides with "@", so the argument order decides
        /// the direction.
        /// </summary>
        private static string GetLongKey(string sourceName, int sourcePort, string targetName, int targetPort)
        {
            var key1 = sourceName + @"_" + sourcePort;
            var key2 = targetName + @"_" + targetPort;

            return key1 + @"@" + key2;
        }

        private void AddEdgeRange(IEnumerable<DorroroEdge> edges, DorroroGraph graph)
        {
            foreach (var edge in edges)
            {
                AddEdge(edge, graph);
            }
        }

        /// <summary>
        /// A KeyNotFoundException from the graph drops just this edge, so the remaining edges are
        /// still added.
        /// </summary>
        private void AddEdge(DorroroEdge edge, DorroroGraph graph)
        {
            try
            {
                graph.AddEdge(edge);
            }
            catch (KeyNotFoundException)
            {
            }
        }

        public void Dispose()
        {
        }
    }
}
