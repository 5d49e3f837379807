using Dorroro.Domain;
using Dorroro.Gui.Common.Controls;
using Dorroro.TopologyControl.CustomGraph;
using Dorroro.TopologyControl.Enums;
using Dorroro.TopologyControl.Properties;
using Velteza.Scanner.Domain.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using Dorroro.TopologyControl.ViewModels;
using Dorroro.TopologyControl.DeviceEncapsulations;

namespace Dorroro.TopologyControl.Helpers
{
    /// <summary>
    /// All matching state lives in fields of the instance, so two comparisons running at once on
    /// one instance would share them; CreateTopologyWithChanges resets most of them, while
    /// differentPorts is emptied only by ClearDifferentPorts.
    /// </summary>
    public class TopologyAdvancedComparison : IDisposable
    {
        /// <summary>
        /// Signature of Callback; RunWorkerCompleted passes it the view model built on the worker
        /// and skips it when the worker failed.
        /// </summary>
        public delegate void ComparisonDelegate(TopologyViewModel comparisonTopology);

        /// <summary>
        /// Ports that ComparePorts and its helpers have marked; ClearDifferentPorts walks this list
        /// to undo those marks, so a port marked without being added here would keep its flags. The
        /// same port can be added more than once, which the reset tolerates.
        /// </summary>
        private readonly List<PortData> differentPorts = new List<PortData>();

        /// <summary>
        /// Merged vertices keyed by device: the model device for Both and Real vertices, the
        /// comparable device for Snapshot ones. CreateModelEdges and CreateComparedEdges search it
        /// by ModelVertex and ComparisonVertex identity.
        /// </summary>
        private ObservableDictionary<IDevice, DorroroVertex> createdVertices;
        private List<DorroroEdge> createdEdges;
        /// <summary>
        /// Pass number stamped into GuessCount of each vertex paired in the current pass.
        /// Candidates whose GuessCount equals it are skipped, so a vertex is paired at most once
        /// per pass; FindMatches raises it at the start of every pass, which makes older stamps
        /// stale. Starts at 1.
        /// </summary>
        private int currentGuessCount;
        /// <summary>
        /// Lowest total cost seen among the candidates of the open guess; EvaluateAssignments moves
        /// BestMatch when a pass beats it and resets it to int.MaxValue once the guess is settled.
        /// </summary>
        private int minAssignmentCost;
        /// <summary>
        /// True while a guess is open. CreateNewGuess only opens a guess when this is false, so at
        /// most one model vertex is being tried against alternatives at a time.
        /// </summary>
        private bool oneGuess;
        /// <summary>
        /// The open guess: one model vertex, its ordered candidates and the cost recorded per
        /// candidate; null when nothing is being tried.
        /// </summary>
        private GuessState guess;
        /// <summary>
        /// Working pairs for the current pass of FindMatches, rebuilt from assignments at the start
        /// of each pass and copied back into assignments when FindMatches ends.
        /// </summary>
        private Dictionary<DorroroVertex, DorroroVertex> tempAssignments;
        /// <summary>
        /// Worklist of pairs whose neighbours still have to be examined. AssignMatchToModel appends
        /// every new pair to it, so pairs found while it is being drained are processed in the same
        /// loop.
        /// </summary>
        private Dictionary<DorroroVertex, DorroroVertex> openDict;
        /// <summary>
        /// Model-to-comparable pairs that CreateComparisonVertices turns into Both vertices. Filled
        /// by AssignMatches, FindDirectMatches and settled guesses, then replaced by the final pass
        /// of FindMatches.
        /// </summary>
        private Dictionary<DorroroVertex, DorroroVertex> assignments;
        /// <summary>
        /// Candidate comparable vertices per model vertex of the same label; outside
        /// CompareModelWithMatches only its Count is read, as the number of model vertices that
        /// could be paired in EvaluateAssignments.
        /// </summary>
        private Dictionary<DorroroVertex, List<DorroroVertex>> possibleMatchesDict;
        /// <summary>
        /// Input vertices grouped by label; FindPossibleMatches pairs groups by label from these,
        /// while the filtered lists below feed the neighbour maps, the pairing and the result
        /// vertices.
        /// </summary>
        private IDictionary<DeviceLabel, ObservableCollection<DorroroVertex>> modelVerticesDict;
        private IDictionary<DeviceLabel, ObservableCollection<DorroroVertex>> comparableVerticesDict;
        /// <summary>
        /// Flattened inputs without vertices whose RunState has the Unassigned flag.
        /// </summary>
        private List<DorroroVertex> modelVertices;
        private List<DorroroVertex> comparableVertices;
        /// <summary>
        /// Input edges; CreateModelEdges and CreateComparedEdges translate them onto the merged
        /// vertices.
        /// </summary>
        private List<DorroroEdge> modelConnections;
        private List<DorroroEdge> comparableConnections;
        /// <summary>
        /// Result built on the worker thread and handed to Callback; set to null when the worker
        /// failed.
        /// </summary>
        private TopologyViewModel comparisonTopology;
        /// <summary>
        /// Model vertex whose candidate list CompareModelWithMatches last fetched, so the
        /// dictionary lookup happens when the model changes rather than once per candidate.
        /// </summary>
        private DorroroVertex currentModel;
        /// <summary>
        /// When true, module scores are 0, costs ignore modules, second-hop candidates are not
        /// offered, CheckAssignment skips the first-module test and CompareModulesStep7 replaces
        /// CompareModules.
        /// </summary>
        private bool isStep7;

        public TopologyAdvancedComparison()
        {
            // Range is not in this default set, so IP range filtering stays off until Criteria or
            // SetConfiguration adds it.
            Criteria = ComparisonCriteriaEnum.Name |
                       ComparisonCriteriaEnum.FwVersion |
                       ComparisonCriteriaEnum.IpAddress |
                       ComparisonCriteriaEnum.Modules |
                       ComparisonCriteriaEnum.OrderNumber |
                       ComparisonCriteriaEnum.Connections;
        }

        public ComparisonCriteriaEnum Criteria { get; set; }
        /// <summary>
        /// FromIpAddress and ToIpAddress bound the range that is used only when Range is set in
        /// Criteria; both are also formatted into the out-of-range tooltip.
        /// </summary>
        public IPAddress FromIpAddress { get; set; }
        public IPAddress ToIpAddress { get; set; }

        /// <summary>
        /// Undoes the port marks set by ComparePorts and empties the list. ComparePorts only ORs
        /// flags in, so without this call marks from an earlier highlight stay on the ports.
        /// </summary>
        public void ClearDifferentPorts()
        {
            foreach (var port in this.differentPorts)
            {
                port.ViewDetails = ViewDetails.Unknown;
                port.DifferenceType = DifferenceTypeEnum.None;
                port.ComparisonPort = null;
                port.RemoteNameOfStation = string.Empty;
                port.ComparisonRemoteNameOfStation = string.Empty;
                port.PartnerPort = null;
                port.IsDifferent = false;
            }

            this.differentPorts.Clear();
        }

        /// <summary>
        /// Marks port-level differences around one vertex: the highlighted vertex and each vertex
        /// its edges lead to. It reads the ComparisonState of merged vertices and edges and the
        /// NotInRange state left by MarkDifferences and CompareAllPorts, so it gives meaningful
        /// results only on a graph that CreateTopologyWithChanges has finished.
        /// </summary>
        public void ComparePorts(DorroroVertex highlightedVertex)
        {
            if (!this.IsEvaluated(ComparisonCriteriaEnum.Connections))
            {
                return;
            }

            // The highlighted vertex goes first, followed by its neighbours in edge order; a
            // neighbour reached by two edges appears twice, and its ports are then examined twice.
            var vertices = highlightedVertex.Edges.ValueList.Select(p => p.Target).ToList();
            vertices.Insert(0, highlightedVertex);

            foreach (var vertex in vertices)
            {
                foreach (DorroroEdge edge in vertex.Edges.ValueList)
                {
                    // Range depends only on the vertex, so an out-of-range vertex skips all of its
                    // edges.
                    if (this.IsEvaluated(ComparisonCriteriaEnum.Range) && !this.IsDeviceInRange(vertex.DeviceData.Device))
                    {
                        continue;
                    }

                    // Both edges exist in both topologies and need no marking; a Real edge exists
                    // only in the model, a Snapshot edge only in the comparable topology.
                    if (edge.ComparisonState != ComparisonDeviceEnum.Both)
                    {
                        // Both ends exist in both topologies yet the edge exists on one side only,
                        // so the wiring between two known devices changed; otherwise at least one
                        // end is a device present on one side only.
                        if (edge.Target.DeviceData.ComparisonState == ComparisonDeviceEnum.Both && edge.Source.DeviceData.ComparisonState == ComparisonDeviceEnum.Both)
                        {
                            // DifferentConnection: more connections u can see from that port
                            var similarEdges = vertex.Edges.ValueList.Where(p => p != edge && p.SourcePort == edge.SourcePort && p.TargetPort != edge.TargetPort && p.Target == edge.Target).ToList();
                            // Example: the model wires source port 1 to the target's port 2 (Real
                            // edge) and the snapshot wires source port 1 to its port 3 (Snapshot
                            // edge); each edge finds the other here and both are handled as a
                            // different connection instead of a different partner.
                            if (similarEdges.Any())
                            {
                                this.FindDifferentConnections(edge, similarEdges);
                                continue;
                            }

                            // No rival edge on the same port, so the edge is checked as a possible
                            // different partner.
                            this.FindMissingPartners(vertex, edge);
                        }
                        else
                        {
                            // A source that exists on one side only gets MissingDevice on its port
                            // with the name of the device at the other end; Differences2 marks
                            // snapshot-only edges, Differences1 model-only ones.
                            if (edge.Source.DeviceData.DifferenceState != DifferenceStateEnum.NotInRange && edge.Source.DeviceData.ComparisonState != ComparisonDeviceEnum.Both)
                            {
                                var port = edge.SourcePort;
                                port.ViewDetails |= edge.ComparisonState == ComparisonDeviceEnum.Snapshot ? ViewDetails.Differences2 : ViewDetails.Differences1;
                                port.MissingRemoteNameOfStation = edge.Target.DeviceData.Device.DeviceName;
                                port.DifferenceType |= DifferenceTypeEnum.MissingDevice;
                                this.differentPorts.Add(port);
                            }

                            // Same marking for the target end, naming the source device instead.
                            if (edge.Target.DeviceData.DifferenceState != DifferenceStateEnum.NotInRange && edge.Target.DeviceData.ComparisonState != ComparisonDeviceEnum.Both)
                            {
                                var port = edge.TargetPort;
                                port.ViewDetails |= edge.ComparisonState == ComparisonDeviceEnum.Snapshot ? ViewDetails.Differences2 : ViewDetails.Differences1;
                                port = edge.TargetPort;
                                port.MissingRemoteNameOfStation = edge.Source.DeviceData.Device.DeviceName;
                                port.DifferenceType |= DifferenceTypeEnum.MissingDevice;
                                this.differentPorts.Add(port);
                            }

                            // FindMissingPartners acts only when this vertex exists in both
                            // topologies, so an edge of a one-sided vertex ends its handling here.
                            this.FindMissingPartners(vertex, edge);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks the source port of an edge that is the only one from this vertex to that target on
        /// that port. A Real edge records as PartnerPort the comparison device's port with the same
        /// number; a Snapshot edge also needs its target in range and records the station name of
        /// the counterpart port on the target's comparison vertex.
        /// </summary>
        private void FindMissingPartners(DorroroVertex highlightedVertex, DorroroEdge edge)
        {
            if (highlightedVertex.DeviceData.ComparisonState == ComparisonDeviceEnum.Both && highlightedVertex.Edges.ValueList.Where(p => p.Target == edge.Target && p.SourcePort == edge.SourcePort).ToList().Count == 1)
            {
                PortData porterino = null;
                if (edge.Source.DeviceData.DifferenceState != DifferenceStateEnum.NotInRange && edge.ComparisonState == ComparisonDeviceEnum.Real)
                {
                    porterino = edge.SourcePort;
                    // The port is looked up by the edge's source port index on the comparison
                    // device; GetPortByPortNumber returns a new Port when no port has that number.
                    porterino.PartnerPort = this.GetPortByPortNumber(edge.Source.ComparisonVertex, edge.SourcePortIndex);
                    porterino.DifferenceType |= DifferenceTypeEnum.DifferentPartner1;
                }

                if (edge.Source.DeviceData.DifferenceState != DifferenceStateEnum.NotInRange && edge.Target.DeviceData.DifferenceState != DifferenceStateEnum.NotInRange && edge.ComparisonState == ComparisonDeviceEnum.Snapshot)
                {
                    porterino = edge.SourcePort;
                    porterino.ComparisonRemoteNameOfStation = this.GetPortByPortNumber(edge.Target.ComparisonVertex, edge.TargetPortIndex).NameOfStation;
                    porterino.PartnerPort = this.GetPortByPortNumber(edge.Source.ComparisonVertex, edge.SourcePortIndex);
                    porterino.DifferenceType |= DifferenceTypeEnum.DifferentPartner2;
                }

                // porterino stays null when neither branch applied, for instance when the source
                // is NotInRange, and then nothing is marked or recorded.
                if (porterino != null)
                {
                    porterino.IsDifferent = true;
                    porterino.ViewDetails |= ViewDetails.Differences1;
                    porterino.ViewDetails |= ViewDetails.Differences2;

                    this.differentPorts.Add(porterino);
                }
            }
        }

        /// <summary>
        /// For each rival edge between the same two vertices, marks the port of this edge whose
        /// index differs from the rival's. A Real edge records the rival's port as ComparisonPort
        /// with Differences1; a Snapshot edge also records the station name of the counterpart port
        /// on the comparison vertex, with Differences2. The target side and the source side are
        /// checked separately, so both ports of the edge can be marked.
        /// </summary>
        private void FindDifferentConnections(DorroroEdge edge, List<DorroroEdge> similarEdges)
        {
            foreach (var similarEdge in similarEdges)
            {
                PortData port = null;
                if (similarEdge.Target.DeviceData.DifferenceState != DifferenceStateEnum.NotInRange && similarEdge.TargetPortIndex != edge.TargetPortIndex)
                {
                    port = edge.TargetPort;

                    if (edge.ComparisonState == ComparisonDeviceEnum.Real)
                    {
                        port.ComparisonPort = similarEdge.TargetPort.Port;
                        port.ViewDetails |= ViewDetails.Differences1;
                    }

                    if (edge.ComparisonState == ComparisonDeviceEnum.Snapshot)
                    {
                        port.RemoteNameOfStation = this.GetPortByPortNumber(similarEdge.Source.ComparisonVertex, similarEdge.SourcePortIndex).NameOfStation;
                        port.ComparisonPort = similarEdge.TargetPort.Port;
                        port.ViewDetails |= ViewDetails.Differences2;
                    }

                    if (port != null)
                    {
                        port.IsDifferent = true;
                        port.DifferenceType |= DifferenceTypeEnum.DifferentConnection;

                        this.differentPorts.Add(port);
                    }
                }

                if (similarEdge.Source.DeviceData.DifferenceState != DifferenceStateEnum.NotInRange && similarEdge.SourcePortIndex != edge.SourcePortIndex)
                {
                    port = edge.SourcePort;

                    if (edge.ComparisonState == ComparisonDeviceEnum.Real)
                    {
                        port.ComparisonPort = similarEdge.SourcePort.Port;
                        port.ViewDetails |= ViewDetails.Differences1;
                    }

                    if (edge.ComparisonState == ComparisonDeviceEnum.Snapshot)
                    {
                        port.RemoteNameOfStation = this.GetPortByPortNumber(similarEdge.Target.ComparisonVertex, similarEdge.TargetPortIndex).NameOfStation;
                        port.ComparisonPort = similarEdge.SourcePort.Port;
                        port.ViewDetails |= ViewDetails.Differences2;
                    }

                    if (port != null)
                    {
                        port.IsDifferent = true;
                        this.differentPorts.Add(port);
                        port.DifferenceType |= DifferenceTypeEnum.DifferentConnection;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the Port of the entry whose PortNumber equals the given number, or a newly
        /// constructed Port when none does, so callers read NameOfStation without a null check. The
        /// vertex itself must not be null.
        /// </summary>
        private IPort GetPortByPortNumber(DorroroVertex currentVertex, int portNumber)
        {
            IPort port = new Port();
            var newPort = currentVertex.DeviceData.PortDataDict.Values.FirstOrDefault(p => p.PortNumber == portNumber);
            if (newPort != null)
            {
                port = newPort.Port;
            }

            return port;
        }

        /// <summary>
        /// Numbers candidates for display: scored candidates first, highest Similarity to the
        /// selected vertex first, then every unscored candidate in input order, with DeviceOption
        /// receiving the position as text. Example: A scored 5, B unscored, C scored 9 gives C "1",
        /// A "2", B "3".
        /// </summary>
        public ObservableCollection<DorroroVertex> OrderPossibleMatches(DorroroVertex selectedVertex, IEnumerable<DorroroVertex> possibleMatchesList)
        {
            var possibleMatchesOrdered = new ObservableCollection<DorroroVertex>();

            possibleMatchesOrdered = OrderMatches(selectedVertex, possibleMatchesList);

            // The counter continues from the number of scored candidates, so numbering stays
            // without gaps across both groups.
            var counter = possibleMatchesOrdered.Count;
            foreach (var possibleMatch in possibleMatchesList)
            {
                if (!possibleMatchesOrdered.Contains(possibleMatch))
                {
                    counter++;
                    possibleMatch.DeviceData.DeviceOption = counter.ToString();
                    possibleMatchesOrdered.Add(possibleMatch);
                }
            }

            return possibleMatchesOrdered;
        }

        /// <summary>
        /// Keeps only candidates that have a score against the selected vertex. OrderByDescending
        /// is stable, so equal scores keep their input order.
        /// </summary>
        private static ObservableCollection<DorroroVertex> OrderMatches(DorroroVertex selectedVertex, IEnumerable<DorroroVertex> possibleMatchesList)
        {
            var orderedSuggestions = possibleMatchesList.Where(s => selectedVertex.Similarity.ContainsKey(s)).OrderByDescending(p => selectedVertex.Similarity[p]);
            var possibleMatchesOrdered = new ObservableCollection<DorroroVertex>();
            var counter = 0;
            foreach (var dorroroVertex in orderedSuggestions)
            {
                counter++;
                dorroroVertex.DeviceData.DeviceOption = counter.ToString();
                possibleMatchesOrdered.Add(dorroroVertex);
            }

            return possibleMatchesOrdered;
        }

        /// <summary>
        /// Entry point: resets the matching state, keeps the label dictionaries, flattens them
        /// without Unassigned vertices and starts a BackgroundWorker that runs
        /// CreateComparisonTopology. It returns at once; the result arrives only through Callback,
        /// so a Callback that is still null when the worker completes drops the result.
        /// </summary>
        public void CreateTopologyWithChanges(IDictionary<DeviceLabel, ObservableCollection<DorroroVertex>> origModelVertices, List<DorroroEdge> modelConnections, IDictionary<DeviceLabel, ObservableCollection<DorroroVertex>> origComparableVertices, List<DorroroEdge> comparableConnections, bool isStep7)
        {
            // Variables for the backtracking algorithm
            this.isStep7 = isStep7;
            // Pass 1 is the pass AssignMatches stamps; FindMatches starts counting from 2.
            this.currentGuessCount = 1;
            // int.MaxValue makes the first evaluated guess candidate become the best.
            this.minAssignmentCost = int.MaxValue;
            this.openDict = new Dictionary<DorroroVertex, DorroroVertex>();
            this.assignments = new Dictionary<DorroroVertex, DorroroVertex>();
            this.possibleMatchesDict = new Dictionary<DorroroVertex, List<DorroroVertex>>();
            this.tempAssignments = new Dictionary<DorroroVertex, DorroroVertex>();
            this.oneGuess = false;
            this.guess = null;

            this.modelVerticesDict = origModelVertices;
            this.comparableVerticesDict = origComparableVertices;
            this.modelVertices = new List<DorroroVertex>();
            this.comparableVertices = new List<DorroroVertex>();

            this.createdVertices = new ObservableDictionary<IDevice, DorroroVertex>();
            this.createdEdges = new List<DorroroEdge>();

            this.modelConnections = modelConnections;
            this.comparableConnections = comparableConnections;

            foreach (var item in origModelVertices)
            {
                foreach (var vertex in item.Value)
                {
                    if (!vertex.DeviceData.Device.RunState.HasFlag(DeviceTopologyState.Unassigned))
                    {
                        this.modelVertices.Add(vertex);
                    }
                }
            }

            foreach (var item in origComparableVertices)
            {
                foreach (var vertex in item.Value)
                {
                    if (!vertex.DeviceData.Device.RunState.HasFlag(DeviceTopologyState.Unassigned))
                    {
                        this.comparableVertices.Add(vertex);
                    }
                }
            }

            // A new worker is created on each call. CreateComparisonTopology runs off the calling
            // thread and mutates the input vertices there, and RunWorkerCompleted is raised
            // through the synchronization context captured by RunWorkerAsync.
            this.Worker = new BackgroundWorker();
            this.Worker.DoWork += this.Worker_DoWork;
            this.Worker.RunWorkerCompleted += this.Worker_RunWorkerCompleted;
            this.Worker.WorkerSupportsCancellation = true;
            this.Worker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs after the worker ends. A worker exception is rethrown here with
        /// ExceptionDispatchInfo, which keeps its original stack trace, and Callback is not invoked
        /// in that case.
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                this.comparisonTopology = null;
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.Error).Throw();
            }

            this.Callback?.Invoke(this.comparisonTopology);
        }

        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            this.CreateComparisonTopology();

            return;
        }

        /// <summary>
        /// The steps depend on this order: states are cleared, pairs are found, merged vertices are
        /// created from the pairs, model edges are created before compared edges so shared edges
        /// can be promoted to Both, adjacency is rebuilt on the new graph, and only then are vertex
        /// and edge differences marked.
        /// </summary>
        private void CreateComparisonTopology()
        {
            // Clear Differences
            this.ClearComparison();

            // APRIORHEURISTIC
            this.AprioryCompareTopologies();

            // BACKTRACKING - ASSIGN MATCHES
            this.CreateComparisonVertices();
            this.CreateModelEdges();
            this.CreateComparedEdges();

            var graph = new DorroroGraph();

            graph.AddVertexRange(this.createdVertices.Values);
            graph.AddEdgeRange(this.createdEdges);
            this.CreateEdgeLists(graph);

            this.MarkDifferences(graph);
            this.CompareAllPorts(graph);

            this.comparisonTopology = new TopologyViewModel(graph, this.createdVertices);
        }

        public BackgroundWorker Worker { get; set; }

        public ComparisonDelegate Callback { get; set; }

        /// <summary>
        /// Resets the difference marks on the input vertices, because SetDifferences,
        /// SetDifferenceState and DetectDifferentPartner write onto them through ModelVertex and
        /// ComparisonVertex.
        /// </summary>
        private void ClearComparison()
        {
            foreach (var vertex in this.modelVertices)
            {
                vertex.DeviceData.DifferenceState = DifferenceStateEnum.Identical;
                vertex.DeviceData.DifferenceType = DifferenceTypeEnum.None;
            }

            foreach (var vertex in this.comparableVertices)
            {
                vertex.DeviceData.DifferenceState = DifferenceStateEnum.Identical;
                vertex.DeviceData.DifferenceType = DifferenceTypeEnum.None;
            }
        }

        /// <summary>
        /// Pairing pipeline: neighbour maps for every vertex, symmetric similarity scores,
        /// Similarity sorted best-first, unambiguous mutual-best pairs, propagation through
        /// neighbours, then guessing for the remaining ambiguous neighbours.
        /// </summary>
        private void AprioryCompareTopologies()
        {
            this.ClearVertices();

            foreach (var modelVertex in this.modelVertices)
            {
                this.FindNeighbors(modelVertex);
            }

            foreach (var comparableVertex in this.comparableVertices)
            {
                this.FindNeighbors(comparableVertex);
            }

            // Fill possibleMatchesDict
            this.FindPossibleMatches();

            // Compare their similarperspective with other options and guess the rest
            this.OrderSimilarity(this.modelVertices, this.comparableVertices);
            // OrderSimilarity must run before this, because AssignMatches treats the first entries
            // of each Similarity dictionary as the top scores.
            this.AssignMatches(this.modelVertices, this.comparableVertices);

            // Find the assignments that have the same label also in their neighborhood
            this.FindDirectMatches();

            this.FindMatches();

            // FindMatches leaves its final pass in tempAssignments; that copy becomes the pairing
            // used by CreateComparisonVertices.
            this.assignments = this.tempAssignments.ToDictionary(entry => entry.Key, entry => entry.Value);
        }

        /// <summary>
        /// Repeats propagation passes until a pass ends with no open guess. Each pass increments
        /// currentGuessCount, scores the previous pass for the open guess, restarts from the
        /// confirmed assignments and propagates through neighbours until tempAssignments stops
        /// growing. When the guessed model vertex is reached, guess.FindNewMatch supplies its next
        /// candidate, so successive passes try the candidates one by one until EvaluateAssignments
        /// settles the best.
        /// </summary>
        private void FindMatches()
        {
            var previous = 0;
            // The first condition makes the first pass run even when no guess exists.
            while (this.currentGuessCount == 1 || this.guess != null)
            {
                this.currentGuessCount++;
                // Scores the pass that just ended before tempAssignments is replaced, so the cost
                // belongs to the candidate that pass tried.
                this.oneGuess = this.EvaluateAssignments();
                this.tempAssignments = this.assignments.ToDictionary(entry => entry.Key, entry => entry.Value);
                previous = 0;
                // Repeats while the last drain added pairs; each drain starts again with all
                // current pairs, because pairs made later change which candidates are still
                // unstamped, and an earlier pair can then have a single candidate left.
                while (this.tempAssignments.Count > previous)
                {
                    this.openDict = this.tempAssignments.ToDictionary(entry => entry.Key, entry => entry.Value);
                    previous = this.tempAssignments.Count;
                    while (this.openDict.Count > 0)
                    {
                        var openKeyData = this.openDict.First();
                        var model = openKeyData.Key;
                        var match = openKeyData.Value;
                        this.openDict.Remove(openKeyData.Key);

                        this.FindMatchFromNeighbors(model, match);
                    }
                }
            }
        }

        /// <summary>
        /// Tries to pair every unpaired neighbour of the model vertex with a neighbour of its
        /// match. A single candidate is taken directly; several are sorted by their Similarity to
        /// the neighbour, the best is taken and a guess is opened over all of them; none leaves the
        /// neighbour unpaired.
        /// </summary>
        private void FindMatchFromNeighbors(DorroroVertex model, DorroroVertex match)
        {
            if (model.Edges.Count > 0)
            {
                foreach (var pair in model.Edges)
                {
                    var edge = pair.Value;
                    var modelTarget = edge.Target;

                    // IsAssigned marks vertices fixed by AssignMatches or a settled guess; the
                    // GuessCount test skips vertices already paired in this pass.
                    if (!modelTarget.IsAssigned && modelTarget.GuessCount != this.currentGuessCount)
                    {
                        // The guessed vertex gets the guess's next candidate instead of its
                        // best-scored one, so each pass measures a different alternative.
                        if (this.guess != null && this.guess.Model == modelTarget)
                        {
                            var newMatch = this.guess.FindNewMatch();
                            this.AssignMatchToModel(modelTarget, newMatch, this.tempAssignments);
                        }
                        else
                        {
                            // Find the direct match(es) so that the neighbors also matches
                            var directMatchList = this.GetDirectMatches(match, modelTarget);
                            if (directMatchList.Count > 0)
                            {
                                // Sort them by similarity
                                var orderedDirectMatches = directMatchList.Where(p => p.Label == modelTarget.Label && p.Similarity.TryGetValue(modelTarget, out _) && !p.IsAssigned).ToList();

                                if (orderedDirectMatches.Count > 1)
                                {
                                    var sortedBySimilarity = orderedDirectMatches.OrderByDescending(p => p.Similarity[modelTarget]);
                                    var guessedMatch = sortedBySimilarity.First();

                                    // Assign the selected
                                    this.AssignMatchToModel(modelTarget, guessedMatch, this.tempAssignments);

                                    // Create a new guess if possible
                                    this.CreateNewGuess(modelTarget, guessedMatch, sortedBySimilarity.ToList());
                                }
                                else if (orderedDirectMatches.Count == 1)
                                {
                                    var singleMatch = orderedDirectMatches.FirstOrDefault();
                                    this.AssignMatchToModel(modelTarget, singleMatch, this.tempAssignments);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens a guess only when none is open and neither vertex is fixed; the candidates keep
        /// the order given, best Similarity first.
        /// </summary>
        private void CreateNewGuess(DorroroVertex model, DorroroVertex match, List<DorroroVertex> orderedMatches)
        {
            if (!model.IsAssigned && !match.IsAssigned)
            {
                if (!this.oneGuess)
                {
                    var newGuess = new GuessState(model, match, orderedMatches);
                    this.oneGuess = true;
                    this.guess = newGuess;

                    // Current guess is always the best match after a new guess is created
                    this.guess.CurrentMatch = this.guess.BestMatch;
                }
            }
        }

        // If this returns false, that means that we have completed a guess sequence
        private bool EvaluateAssignments()
        {
            var result = false;
            if (this.guess != null)
            {
                result = true;
                // Example: CalculateCost gives 7, 10 model vertices have candidates and 8 are
                // paired, so the total is 7 + 2 = 9; GuessCosts keeps 7, GuessResults keeps 2, and
                // BestMatch moves to this candidate if 9 is below the lowest total seen so far for
                // this guess.
                var cost = this.CalculateCost(this.tempAssignments);
                this.guess.GuessCosts[this.guess.CurrentMatch] = cost;

                // add the number of the unassigned ones
                cost += this.possibleMatchesDict.Count - this.tempAssignments.Count;
                this.guess.GuessResults[this.guess.CurrentMatch] = this.possibleMatchesDict.Count - this.tempAssignments.Count;

                if (this.minAssignmentCost > cost)
                {
                    this.guess.BestMatch = this.guess.CurrentMatch;
                    this.minAssignmentCost = cost;
                }

                // If we have picked matches for all,...
                if (this.guess.AvailableMatches.Count == 0)
                {
                    // Once all candidates have been tried, the best one is fixed in assignments
                    // and both vertices get IsAssigned, so later passes cannot pair them again;
                    // returning false lets the next pass open a new guess.
                    this.assignments[this.guess.Model] = this.guess.BestMatch;
                    this.guess.Model.IsAssigned = true;
                    this.guess.BestMatch.IsAssigned = true;

                    this.guess = null;
                    result = false;
                    this.minAssignmentCost = int.MaxValue;
                }
            }

            return result;
        }

        // Find the assignments that have the same label also in their neighborhood
        private void FindDirectMatches()
        {
            var previous = 0;
            this.openDict = new Dictionary<DorroroVertex, DorroroVertex>();
            // Drains all confirmed pairs and examines every neighbour of each model vertex;
            // AssignDirectMatches adds pairs straight into assignments and openDict, and the outer
            // loop repeats a full drain while the last one added pairs.
            while (this.assignments.Count > previous)
            {
                previous = this.assignments.Count;

                this.openDict = new Dictionary<DorroroVertex, DorroroVertex>();
                this.openDict = this.assignments.ToDictionary(p => p.Key, s => s.Value);

                while (this.openDict.Count > 0)
                {
                    var openKeyPair = this.openDict.First();
                    this.openDict.Remove(openKeyPair.Key);
                    var model = openKeyPair.Key;
                    var match = openKeyPair.Value;

                    if (model.Edges.Count > 0)
                    {
                        foreach (var modelEdge in model.Edges)
                        {
                            if (modelEdge.Value.Target.GuessCount != this.currentGuessCount)
                            {
                                this.AssignDirectMatches(modelEdge.Value, match, this.currentGuessCount);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pairs one model neighbour with a neighbour of the match. One candidate is taken as is;
        /// with several, the last candidate that has a single edge with port indexes mirroring the
        /// model edge wins; with none, nothing happens. No Similarity score is needed here, unlike
        /// in FindMatchFromNeighbors.
        /// </summary>
        private void AssignDirectMatches(DorroroEdge modelEdge, DorroroVertex match, int currentGuessCount)
        {
            var modelTarget = modelEdge.Target;
            var directMatches = this.GetDirectMatches(match, modelTarget);
            DorroroVertex directMatch = null;
            if (directMatches.Count == 1)
            {
                directMatch = directMatches.First();
            }
            else
            {
                foreach (var tempDirectMatch in directMatches)
                {
                    if (this.IsDirectlyConnectedAndHasOneEdge(modelEdge, tempDirectMatch))
                    {
                        directMatch = tempDirectMatch;
                    }
                }
            }

            if (directMatch != null && directMatch.Label == modelTarget.Label && !modelTarget.IsAssigned && !directMatch.IsAssigned)
            {
                this.AssignMatchToModel(modelTarget, directMatch, this.assignments);
            }
        }

        /// <summary>
        /// True when the candidate has exactly one edge and that edge's source and target port
        /// indexes equal the model edge's target and source indexes. Example: a model edge from
        /// port 3 to the neighbour's port 1 fits a candidate edge from port 1 to port 3.
        /// </summary>
        private bool IsDirectlyConnectedAndHasOneEdge(DorroroEdge modelEdge, DorroroVertex directMatch)
        {
            if (directMatch.Edges.Count == 1)
            {
                var directEdge = directMatch.Edges.ValueList.First();

                // Ports must have the same number
                if (directEdge.SourcePortIndex == modelEdge.TargetPortIndex && directEdge.TargetPortIndex == modelEdge.SourcePortIndex)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Candidates for a model neighbour are neighbours of the match with the same label that
        /// are not stamped in this pass. Unless isStep7 is set, second-hop vertices are added too,
        /// but only when their modules do not all agree with the first-hop vertex between them:
        /// each agreeing module scores 3, so with two modules full agreement gives 6, which is not
        /// below 2 × 3 and is excluded, while one disagreement gives 3 and is kept. A first-hop
        /// vertex with no modules lets no second-hop vertex through, because 0 is not below 0.
        /// </summary>
        private List<DorroroVertex> GetDirectMatches(DorroroVertex match, DorroroVertex modelTarget)
        {
            var directMatchList = new List<DorroroVertex>();
            foreach (var matchNeigbor in match.Neighbors)
            {
                if (matchNeigbor.Key.GuessCount != this.currentGuessCount && matchNeigbor.Key.Label == modelTarget.Label)
                {
                    directMatchList.Add(matchNeigbor.Key);
                }

                if (!this.isStep7)
                {
                    foreach (var matchNeigborDirectNeigbor in matchNeigbor.Value)
                    {
                        if (matchNeigborDirectNeigbor.GuessCount != this.currentGuessCount && matchNeigborDirectNeigbor.Label == modelTarget.Label)
                        {
                            if (this.CalcModuleSimilarity(matchNeigbor.Key, matchNeigborDirectNeigbor) < matchNeigbor.Key.DeviceData.Device.Modules.Count * 3)
                            {
                                directMatchList.Add(matchNeigborDirectNeigbor);
                            }
                        }
                    }
                }
            }

            return directMatchList;
        }

        /// <summary>
        /// Records a pair in the given dictionary and in openDict and stamps both vertices with the
        /// pass number. IsAssigned is left unchanged, so within later passes these pairs are
        /// guarded by neither IsAssigned nor a current stamp. Does nothing if either vertex is
        /// fixed.
        /// </summary>
        private void AssignMatchToModel(DorroroVertex model, DorroroVertex match, Dictionary<DorroroVertex, DorroroVertex> currentAssignments)
        {
            if (!model.IsAssigned && !match.IsAssigned)
            {
                currentAssignments[model] = match;
                this.openDict[model] = match;
                model.GuessCount = this.currentGuessCount;
                match.GuessCount = this.currentGuessCount;
            }
        }

        /// <summary>
        /// Sums penalties over all pairs: 1 when edge counts differ; unless isStep7 is set, 3 per
        /// slot position where both devices have a module with different ident numbers and 5 per
        /// module of count difference; and per model edge, when the match has edges, 7 if the
        /// neighbour is unpaired (1 + 5 + 1), 6 if it is paired but not connected to the match, 1
        /// if connected with different source port labels, 0 if connected with matching labels.
        /// </summary>
        private int CalculateCost(Dictionary<DorroroVertex, DorroroVertex> assignments)
        {
            var cost = 0;

            foreach (var pair in assignments)
            {
                DorroroVertex modelResult;
                var model = pair.Key;
                var match = pair.Value;

                var modelModules = model.DeviceData.Device.Modules;
                var matchModules = match.DeviceData.Device.Modules;

                // Cost or Penalty if the number of neighbors doesn't match
                if (match.Edges.Count != model.Edges.Count)
                {
                    cost++;
                }

                // How many modules in this slot (their order refers to their slot) is different -> unplug and replug to be the same
                if (!this.isStep7)
                {
                    if (modelModules.Count != 0 && matchModules.Count != 0)
                    {
                        // Example: model modules [A, B] against match [A, C, D]: position 1
                        // differs, +3; the counts differ by 1, +5 below; 8 in total from modules.
                        for (var i = 0; i < modelModules.Count; i++)
                        {
                            if (i < matchModules.Count && modelModules[i].ModuleIdentNumber != matchModules[i].ModuleIdentNumber)
                            {
                                cost += 3;
                            }
                        }
                    }

                    // Cost or Penalty if the number of modules doesn't match
                    cost += Math.Abs(modelModules.Count - matchModules.Count) * 5;
                }

                if (model.Edges.Count > 0)
                {
                    foreach (var edge in model.Edges)
                    {
                        var hasNeighbor = false;
                        var hasCorrectPorts = false;
                        // When the match has no edges, the model edges add nothing beyond the
                        // edge-count penalty above.
                        if (match.Edges.Count > 0)
                        {
                            if (assignments.TryGetValue(edge.Value.Target, out modelResult))
                            {
                                foreach (var matchEdge in match.Edges)
                                {
                                    if (matchEdge.Value.Target == modelResult)
                                    {
                                        hasNeighbor = true;
                                        if (matchEdge.Value.CompareSourcePortLabels(edge.Value))
                                        {
                                            hasCorrectPorts = true;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Cost or Penalty if the number of neighbors is different per connection with label
                                cost++;
                            }

                            // Cost or Penalty if the device isn't a neighbor of the match
                            if (!hasNeighbor)
                            {
                                cost += 5;
                            }

                            // Cost or Penalty if the ports aren't the same between the model and match
                            if (!hasCorrectPorts)
                            {
                                cost++;
                            }
                        }
                    }
                }
            }

            return cost;
        }

        private void FindPossibleMatches()
        {
            // For every vertex, find their defined potential matches
            foreach (var pair in this.modelVerticesDict)
            {
                // If the label of the model exists in the topology to compare, than we search for it
                var label = pair.Key;
                // TryGetValueBasedOnLabel finds the comparable group for this label; a label with
                // no group leaves its model vertices without candidates or scores.
                if (this.comparableVerticesDict.TryGetValueBasedOnLabel(label, out var comparableVertices))
                {
                    foreach (var item in pair.Value)
                    {
                        this.CompareModelWithMatches(item, pair.Value, comparableVertices.ToList());
                    }
                }
            }
        }

        /// <summary>
        /// Scores one model vertex against every comparable vertex of its label and stores the
        /// score symmetrically in both Similarity dictionaries. The score adds the neighbourhood
        /// score of the two vertices, the neighbourhood scores of neighbours reached through edges
        /// with the same source and target port indexes, and the module score.
        /// </summary>
        private void CompareModelWithMatches(DorroroVertex model, ObservableCollection<DorroroVertex> models, List<DorroroVertex> matches)
        {
            var possibleMatches = new List<DorroroVertex>();
            var similarity = 0;
            var firstLevelSimilarity = 0;
            var moduleSimilarity = 0;

            foreach (var match in matches)
            {
                // Similarity with first level neighbors - most important criteria, give them the biggest weight
                firstLevelSimilarity = this.CalcFirstLevelNeighborSimilarity(model, match);

                if (model.Edges.ValueList.Any())
                {
                    foreach (var edge in model.Edges)
                    {
                        // Only the first match edge with the same pair of port indexes counts for
                        // each model edge.
                        var matchEdge = match.Edges.ValueList.FirstOrDefault(p => edge.Value != null && p.SourcePortIndex == edge.Value.SourcePortIndex && p.TargetPortIndex == edge.Value.TargetPortIndex);
                        if (matchEdge != null)
                        {
                            firstLevelSimilarity = firstLevelSimilarity + this.CalcFirstLevelNeighborSimilarity(edge.Value.Target, matchEdge.Target);
                        }
                    }
                }

                // Similarity with modules - nice to have
                moduleSimilarity = this.CalcModuleSimilarity(model, match);

                similarity = firstLevelSimilarity + moduleSimilarity;
                // The candidate list is fetched or created when the model changes and reused for
                // the remaining candidates of the same model.
                if (this.currentModel != model)
                {
                    if (!this.possibleMatchesDict.TryGetValue(model, out possibleMatches))
                    {
                        possibleMatches = new List<DorroroVertex>();
                        this.possibleMatchesDict[model] = possibleMatches;
                    }

                    this.currentModel = model;
                }

                match.Similarity[model] = similarity;
                model.Similarity[match] = similarity;
                possibleMatches.Add(match);
            }
        }

        /// <summary>
        /// Rebuilds each Similarity dictionary in descending score order; AssignMatches reads First
        /// and ElementAt as best and second best, which depends on the rebuilt dictionary
        /// enumerating in insertion order.
        /// </summary>
        private void OrderSimilarity(List<DorroroVertex> models, List<DorroroVertex> matches)
        {
            foreach (var item in models)
            {
                // Order the ones with the closest similarity result
                item.Similarity = item.Similarity.OrderByDescending(p => p.Value).ToDictionary(p => p.Key, p => p.Value);
            }

            foreach (var item in matches)
            {
                // Order the ones with the closest similarity result
                item.Similarity = item.Similarity.OrderByDescending(p => p.Value).ToDictionary(p => p.Key, p => p.Value);
            }
        }

        /// <summary>
        /// Pairs a model and a comparable vertex only when they share a label, each is the other's
        /// best score, neither is fixed, and both have a clear winner: the top two scores of each
        /// must differ by at least the tolerance, 4 when the model has modules and 2 otherwise,
        /// while a single score counts as clear. Example with modules: 12 and 9 differ by 3 and
        /// block the pair, 12 and 7 differ by 5 and allow it. Pairs made here get IsAssigned and
        /// pass number 1.
        /// </summary>
        private void AssignMatches(List<DorroroVertex> models, List<DorroroVertex> matches)
        {
            foreach (var model in models)
            {
                foreach (var match in matches)
                {
                    var assign = true;

                    // The comparisons must have the same label
                    if (model.Label == match.Label)
                    {
                        var tolerance = model.DeviceData.Device.Modules.Count > 0 ? 4 : 2;

                        // If the first and second match is close, we must check them later
                        if (match.Similarity.Count() > 1)
                        {
                            var firstResult = match.Similarity.ElementAt(0).Value;
                            var secondResult = match.Similarity.ElementAt(1).Value;

                            if (Math.Abs(firstResult - secondResult) < tolerance)
                            {
                                assign = false;
                            }
                        }

                        if (model.Similarity.Count() > 1)
                        {
                            var firstResult = model.Similarity.ElementAt(0).Value;
                            var secondResult = model.Similarity.ElementAt(1).Value;

                            if (Math.Abs(firstResult - secondResult) < tolerance)
                            {
                                assign = false;
                            }
                        }

                        if (assign &&
                            !model.IsAssigned &&
                            !match.IsAssigned &&
                            match.Similarity.Any() &&
                            model.Similarity.Any())
                        {
                            var newMatchMax = match.Similarity.First();
                            var newModelMax = model.Similarity.First();
                            if (newMatchMax.Key == model && newModelMax.Key == match)
                            {
                                this.assignments[model] = match;
                                model.IsAssigned = true;
                                match.IsAssigned = true;

                                model.GuessCount = this.currentGuessCount;
                                match.GuessCount = this.currentGuessCount;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Criteria 1: number of modules with the same ident number
        /// </summary>
        private int CalcModuleSimilarity(DorroroVertex model, DorroroVertex match)
        {
            // Adds 3 for each model module whose ModuleIndex occurs in the match with the same
            // ident number; 0 when isStep7 is set or either side has no modules. Example: model
            // slots 0:X, 1:Y against match slots 0:X, 1:Z gives 3.
            var result = 0;

            if (!this.isStep7)
            {
                var modelModules = model.DeviceData.Device.Modules;
                var matchModules = match.DeviceData.Device.Modules;
                if (modelModules.Count != 0 && matchModules.Count != 0)
                {
                    foreach (var module in modelModules)
                    {
                        var matchModule = matchModules.FirstOrDefault(p => p.ModuleIndex == module.ModuleIndex);
                        if (matchModule != null && matchModule.ModuleIdentNumber == module.ModuleIdentNumber)
                        {
                            result = result + 3;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Criteria 2: number of first level neighbors with the same label or same first level neighbors
        /// </summary>
        private int CalcFirstLevelNeighborSimilarity(DorroroVertex model, DorroroVertex match)
        {
            // Greedy pairing of neighbours: each model neighbour takes the not-yet-taken match
            // neighbour with the highest second-level score above 0, the earliest on ties, and
            // adds that score. Example: a model neighbour labelled S with second-level labels [I,
            // I] against match neighbours M1 (S, [I]) scoring 2 and M2 (I, []) scoring 0 takes M1
            // and adds 2.
            var firstLevelSimilarity = 0;
            var similarity = 0;
            var modelNeighborsfirst = new List<DorroroVertex>();
            // actualMatch is not reset per model neighbour, so a neighbour that finds no positive
            // score re-adds the previous choice with a score of 0, which leaves the sum unchanged.
            DorroroVertex actualMatch = null;

            foreach (var modelNeighborfirst in model.Neighbors)
            {
                var actualSimilarity = 0;
                foreach (var matchNeighborfirst in match.Neighbors)
                {
                    if (!modelNeighborsfirst.Contains(matchNeighborfirst.Key))
                    {
                        similarity = this.CalcSecondLevelNeighborSimilarity(modelNeighborfirst.Key, modelNeighborfirst.Value, matchNeighborfirst.Key, matchNeighborfirst.Value);

                        if (actualSimilarity < similarity)
                        {
                            actualSimilarity = similarity;
                            actualMatch = matchNeighborfirst.Key;
                        }
                    }
                }

                if (actualMatch != null)
                {
                    firstLevelSimilarity = firstLevelSimilarity + actualSimilarity;
                    modelNeighborsfirst.Add(actualMatch);
                }
            }

            return firstLevelSimilarity;
        }

        /// <summary>
        /// Criteria 3: number of second level neighbors with the same label or same second level neighbors
        /// </summary>
        private int CalcSecondLevelNeighborSimilarity(DorroroVertex firstModelNeigbor, List<DorroroVertex> secondModelNeigbors, DorroroVertex firstMatchNeigbor, List<DorroroVertex> secondMatchNeigbors)
        {
            // One point for equal labels, plus one per match-side second-level vertex claimed by a
            // model-side vertex of the same label. A match vertex is claimed at most once, but one
            // model vertex can claim several, so model [I] against match [I, I] gives 2.
            var secondLevelSimilarity = 0;
            var modelNeighborsSecond = new List<DorroroVertex>();

            if (firstModelNeigbor.Label == firstMatchNeigbor.Label)
            {
                secondLevelSimilarity++;
            }

            modelNeighborsSecond.Clear();
            foreach (var secondModelNeigbor in secondModelNeigbors)
            {
                foreach (var secondMatchNeigbor in secondMatchNeigbors)
                {
                    if (secondModelNeigbor.Label == secondMatchNeigbor.Label && !modelNeighborsSecond.Contains(secondMatchNeigbor))
                    {
                        modelNeighborsSecond.Add(secondMatchNeigbor);
                        secondLevelSimilarity++;
                    }
                }
            }

            return secondLevelSimilarity;
        }

        /// <summary>
        /// Breadth-first walk from root to depth 2 that fills root.Neighbors: keys are vertices one
        /// edge away, values their neighbours two edges away, and NeighborsCount counts both.
        /// Parent and NeighborLevelIndex are scratch fields overwritten by each root's walk. Edges
        /// back to the parent and to already expanded vertices are ignored.
        /// </summary>
        private void FindNeighbors(DorroroVertex root)
        {
            DorroroVertex currentVertex;
            var openVertices = new List<DorroroVertex>();
            var closedVertices = new List<DorroroVertex>();

            if (root != null)
            {
                currentVertex = root;
                root.Parent = null;
                root.NeighborLevelIndex = 0;
                openVertices.Add(root);

                // Two levels of neighbors enough
                while (openVertices.Count > 0 && openVertices.First().NeighborLevelIndex < 2)
                {
                    // openVertices is used as a queue in level order, so the loop stops at the
                    // first level-2 vertex after every level-1 vertex has been expanded.
                    currentVertex = openVertices.First();
                    openVertices.Remove(currentVertex);

                    closedVertices.Add(currentVertex);

                    if (currentVertex.Edges.Count > 0)
                    {
                        foreach (var pair in currentVertex.Edges)
                        {
                            var currentEdge = pair.Value;
                            var source = currentEdge.Source;
                            var target = currentEdge.Target;

                            if (target != source.Parent && !closedVertices.Contains(target))
                            {
                                // A source whose DeviceID is int.MaxValue records nothing, yet its
                                // targets are still queued and walked.
                                if (source.DeviceData.Device.DeviceID != int.MaxValue)
                                {
                                    if (source.Parent != null)
                                    {
                                        // A non-root source is a first-level neighbour; its key
                                        // exists unless the root itself was not recorded.
                                        if (root.Neighbors.TryGetValue(source, out var sourceNeighbors))
                                        {
                                            sourceNeighbors.Add(target);
                                            root.NeighborsCount++;
                                        }
                                    }
                                    else
                                    {
                                        // Edges of the root create the first-level keys; each gets
                                        // an empty list that the expansion of that neighbour
                                        // fills.
                                        root.Neighbors[target] = new List<DorroroVertex>();
                                        root.NeighborsCount++;
                                    }
                                }

                                target.NeighborLevelIndex = source.NeighborLevelIndex + 1;
                                target.Parent = source;
                                openVertices.Add(target);
                            }
                        }
                    }
                }
            }
        }

        private void ClearVertices()
        {
            foreach (var vertex in this.modelVertices)
            {
                vertex.ClearComparison();
            }

            foreach (var comparableVertex in this.comparableVertices)
            {
                comparableVertex.ClearComparison();
            }
        }

        /// <summary>
        /// Creates the merged vertices: a Both vertex for each pair that passes CheckAssignment, a
        /// Real copy for each other model vertex and a Snapshot copy for each comparable vertex not
        /// taken by a Both vertex. A rejected pair therefore appears as two separate vertices.
        /// </summary>
        private void CreateComparisonVertices()
        {
            foreach (var modelVertex in this.modelVertices)
            {
                DorroroVertex vertex;
                if (this.assignments.TryGetValue(modelVertex, out var assignedVertex) && this.CheckAssignment(modelVertex, assignedVertex))
                {
                    vertex = this.GetBothVertex(modelVertex, assignedVertex, ComparisonDeviceEnum.Both);
                    if (this.isStep7)
                    {
                        this.CompareModulesStep7(vertex);
                    }
                    else
                    {
                        this.CompareModules(vertex);
                    }

                    // IsCreated keeps this comparable vertex from also becoming a Snapshot copy in
                    // the loop below.
                    assignedVertex.IsCreated = true;
                }
                else
                {
                    vertex = this.GetModelVertex(modelVertex, ComparisonDeviceEnum.Real);
                }

                this.createdVertices.Add(vertex.DeviceData.Device, vertex);
            }

            foreach (var comparableVertex in this.comparableVertices)
            {
                if (!comparableVertex.IsCreated)
                {
                    var vertex = this.GetModelVertex(comparableVertex, ComparisonDeviceEnum.Snapshot);
                    this.createdVertices.Add(vertex.DeviceData.Device, vertex);
                }
            }
        }

        /// <summary>
        /// Rejects a pair whose port counts differ and, unless isStep7 is set, a pair whose first
        /// modules both exist with different ident numbers. Example: 4 ports against 2 ports is
        /// rejected.
        /// </summary>
        private bool CheckAssignment(DorroroVertex model, DorroroVertex match)
        {
            var result = true;
            var modelDevice = model.DeviceData.Device;
            var matchDevice = match.DeviceData.Device;

            if (model.DeviceData.Device.PortList.Count() != matchDevice.PortList.Count())
            {
                result = false;
            }

            // HINT: Device is a -> Modules are to many ->ModuleStatusInformation
            if (!this.isStep7)
            {
                var loadedModule = modelDevice.Modules.FirstOrDefault();
                var savedModule = matchDevice.Modules.FirstOrDefault();
                if (loadedModule != null && savedModule != null && loadedModule.ModuleIdentNumber != savedModule.ModuleIdentNumber)
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Sets AreModulesDifferent on the merged vertex: true when module counts differ, or when a
        /// pair at the same position in ModuleIndex order differs in ident number, order number or,
        /// when both records exist, software revision. After the first difference the remaining
        /// modules are not checked. A difference also stores the comparable device as
        /// ComparisonDevice.
        /// </summary>
        private void CompareModules(DorroroVertex realVertex)
        {
            var realVertexModules = realVertex.ModelVertex.DeviceData.Device.Modules.OrderBy(p => p.ModuleIndex).ToList();
            var comparisonVertexModules = realVertex.ComparisonVertex.DeviceData.Device.Modules.OrderBy(p => p.ModuleIndex).ToList();

            // This resets the flag on the comparable input vertex; the result is written to the
            // merged vertex's own DeviceData.
            realVertex.ComparisonVertex.DeviceData.AreModulesDifferent = false;

            if (realVertexModules.Any() || comparisonVertexModules.Any())
            {
                // Check if the Module Count is different
                if (realVertexModules.Count() != comparisonVertexModules.Count())
                {
                    realVertex.DeviceData.AreModulesDifferent = true;
                }
                else
                {
                    realVertex.DeviceData.AreModulesDifferent = false;

                    // Check if the modules are different
                    for (int i = 0; i < realVertexModules.Count(); i++)
                    {
                        if (!realVertex.DeviceData.AreModulesDifferent)
                        {
                            var realVertexModule = realVertexModules[i];
                            var compareVertexModule = comparisonVertexModules[i];
                            if (realVertexModule.ModuleIdentNumber != compareVertexModule.ModuleIdentNumber)
                            {
                                realVertex.DeviceData.AreModulesDifferent = true;
                            }

                            if (realVertexModule.OrderNumber != compareVertexModule.OrderNumber)
                            {
                                realVertex.DeviceData.AreModulesDifferent = true;
                            }

                            if(realVertexModule.IMRecord != null && compareVertexModule.IMRecord != null &&
                                realVertexModule.IMRecord.SoftwareRevision != compareVertexModule.IMRecord.SoftwareRevision)
                            {
                                realVertex.DeviceData.AreModulesDifferent = true;
                            }
                        }
                    }
                }
            }

            if (realVertex.DeviceData.AreModulesDifferent)
            {
                realVertex.DeviceData.ComparisonDevice = realVertex.ComparisonVertex.DeviceData.Device;
            }
        }

        /// <summary>
        /// Sets AreModulesEmpty on the merged vertex when exactly one side has modules, e.g. 3
        /// modules against none; both empty or both filled leaves it unchanged.
        /// </summary>
        private void CompareModulesStep7(DorroroVertex realVertex)
        {
            var realVertexModules = realVertex.ModelVertex.DeviceData.Device.Modules.OrderBy(p => p.ModuleIndex).ToList();
            var comparisonVertexModules = realVertex.ComparisonVertex.DeviceData.Device.Modules.OrderBy(p => p.ModuleIndex).ToList();

            realVertex.ComparisonVertex.DeviceData.AreModulesEmpty = false;

            if ((!realVertexModules.Any() || !comparisonVertexModules.Any()) && (realVertexModules.Any() || comparisonVertexModules.Any()))
            {
                realVertex.DeviceData.AreModulesEmpty = true;
            }
        }

        /// <summary>
        /// Copies a one-sided vertex into a new DeviceData with no second device; ModelVertex or
        /// ComparisonVertex is set according to the side, which later tells edge creation and
        /// difference marking which input the copy came from.
        /// </summary>
        private DorroroVertex GetModelVertex(DorroroVertex modelVertex, ComparisonDeviceEnum comparisonState)
        {
            // Creates a copy of the vertex
            var modelDeviceData = modelVertex.DeviceData;
            var modelResult = new DorroroVertex(new DeviceData(modelDeviceData.Device, null, modelDeviceData.Topology, comparisonState));
            if (comparisonState == ComparisonDeviceEnum.Snapshot)
            {
                modelResult.ComparisonVertex = modelVertex;
            }
            else
            {
                modelResult.ModelVertex = modelVertex;
            }

            return modelResult;
        }

        /// <summary>
        /// Merged vertex for a pair, carrying both devices and links to both inputs;
        /// ValidateConstraints and SetDifferences work only on vertices with both links.
        /// </summary>
        private DorroroVertex GetBothVertex(DorroroVertex modelVertex, DorroroVertex assignedVertex, ComparisonDeviceEnum comparisonState)
        {
            // Groups the two vertices into one by their assignment
            var modelDeviceData = modelVertex.DeviceData;
            var assignedDeviceData = assignedVertex.DeviceData;
            var modelResult = new DorroroVertex(new DeviceData(modelDeviceData.Device, assignedDeviceData.Device, modelDeviceData.Topology, comparisonState))
            {
                ModelVertex = modelVertex,
                ComparisonVertex = assignedVertex
            };

            return modelResult;
        }

        /// <summary>
        /// Recreates each model edge between the merged vertices whose ModelVertex are its ends,
        /// using the ports with the same numbers on the merged devices; an edge whose end or port
        /// is not found is dropped. Edges and their reverses are tagged Real.
        /// </summary>
        private void CreateModelEdges()
        {
            foreach (var currentEdge in this.modelConnections)
            {
                // FirstOrDefault on key-value pairs returns a default pair whose Value is null
                // when nothing matches, which the null check below catches. Each lookup scans all
                // created vertices.
                var sourceVertex = this.createdVertices.Where(p => p.Value.ModelVertex == currentEdge.Source).FirstOrDefault().Value;
                var targetVertex = this.createdVertices.Where(p => p.Value.ModelVertex == currentEdge.Target).FirstOrDefault().Value;

                if (sourceVertex != null && targetVertex != null)
                {
                    var sourcePortNumber = currentEdge.SourcePort.PortNumber;
                    var targetPortNumber = currentEdge.TargetPort.PortNumber;

                    if (sourceVertex.DeviceData.OrderedPortDict.TryGetValue(sourcePortNumber, out var sourcePort) && targetVertex.DeviceData.OrderedPortDict.TryGetValue(targetPortNumber, out var targetPort))
                    {
                        var edge = new DorroroEdge(sourceVertex, sourcePort, targetVertex, targetPort, ComparisonDeviceEnum.Real);
                        edge.Original = currentEdge;

                        edge.ReversedEdge.ComparisonState = ComparisonDeviceEnum.Real;
                        this.createdEdges.Add(edge);
                    }
                }
            }
        }

        /// <summary>
        /// Same translation for comparable edges through ComparisonVertex. When CompareEdges finds
        /// an equivalent created edge, that edge and its reverse become Both and the new edge is
        /// discarded; otherwise it is added as Snapshot. CreateModelEdges must run first for the
        /// promotion to happen.
        /// </summary>
        private void CreateComparedEdges()
        {
            foreach (var currentEdge in this.comparableConnections)
            {
                var sourceVertex = this.createdVertices.Where(p => p.Value.ComparisonVertex == currentEdge.Source).FirstOrDefault().Value;
                var targetVertex = this.createdVertices.Where(p => p.Value.ComparisonVertex == currentEdge.Target).FirstOrDefault().Value;

                if (targetVertex != null && sourceVertex != null)
                {
                    var sourcePortNumber = currentEdge.SourcePort.PortNumber;
                    var targetPortNumber = currentEdge.TargetPort.PortNumber;

                    if (sourceVertex.DeviceData.OrderedPortDict.TryGetValue(sourcePortNumber, out var sourcePort) && targetVertex.DeviceData.OrderedPortDict.TryGetValue(targetPortNumber, out var targetPort))
                    {
                        var edge = new DorroroEdge(sourceVertex, sourcePort, targetVertex, targetPort, ComparisonDeviceEnum.Snapshot);
                        edge.Original = currentEdge;

                        edge.ReversedEdge.ComparisonState = ComparisonDeviceEnum.Snapshot;
                        var oldEdge = this.createdEdges.Where(p => p.CompareEdges(edge)).FirstOrDefault();
                        if (oldEdge != null)
                        {
                            oldEdge.ComparisonState = ComparisonDeviceEnum.Both;
                            oldEdge.ReversedEdge.ComparisonState = ComparisonDeviceEnum.Both;
                        }
                        else
                        {
                            this.createdEdges.Add(edge);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds adjacency on the merged graph: every edge is stored under its source and its
        /// reverse under its target, keyed 0, 1, 2 in insertion order, so each vertex lists every
        /// edge touching it from its own side. The reverse edge gets the same Original, so both
        /// directions lead back to the input edge.
        /// </summary>
        private void CreateEdgeLists(DorroroGraph graph)
        {
            foreach (var vertex in graph.Vertices)
            {
                vertex.Edges = new GraphSharp.Algorithms.AlgorithmDataStructures.AATree<DorroroEdge>();
            }

            foreach (var edge in graph.Edges)
            {
                edge.Source.Edges.Add(edge.Source.Edges.Count, edge);
                var reverseEdge = edge.ReversedEdge;
                reverseEdge.Original = edge.Original;

                edge.Target.Edges.Add(edge.Target.Edges.Count, reverseEdge);
            }
        }

        /// <summary>
        /// Vertex-level marking: out-of-range vertices get NotInRange and a tooltip and are
        /// skipped; every other vertex goes through ValidateConstraints; when Connections is
        /// evaluated, a Both vertex with a one-sided neighbour is marked ShowDifferences while the
        /// neighbour and its input vertex are marked DifferentDevice.
        /// </summary>
        private void MarkDifferences(DorroroGraph graph)
        {
            foreach (var vertex in graph.Vertices)
            {
                if (this.IsEvaluated(ComparisonCriteriaEnum.Range) && !this.IsDeviceInRange(vertex.DeviceData.Device))
                {
                    vertex.DeviceData.DifferenceState = DifferenceStateEnum.NotInRange;
                    vertex.DeviceData.ErrorText = string.Format(Resources.ToolTip_ComparisonModule_Styles_ComparisonDevice_NotInRange, this.FromIpAddress, this.ToIpAddress);
                    continue;
                }

                // ValidateConstraints ignores vertices that lack either input, so only Both
                // vertices are checked here.
                this.ValidateConstraints(vertex);

                if (vertex.DeviceData.ComparisonState == ComparisonDeviceEnum.Both && vertex.Edges.Count > 0)
                {
                    foreach (var item in vertex.Edges)
                    {
                        var targetVertex = item.Value.Target;
                        var comparisonState = targetVertex.DeviceData.ComparisonState;
                        if (this.IsEvaluated(ComparisonCriteriaEnum.Range) && !this.IsDeviceInRange(targetVertex.DeviceData.Device))
                        {
                            // It is ok, the missing or different is expected -> it is not set
                            continue;
                        }

                        if (comparisonState != ComparisonDeviceEnum.Both)
                        {
                            if (this.IsEvaluated(ComparisonCriteriaEnum.Connections))
                            {
                                this.SetDifferenceState(vertex, DifferenceStateEnum.ShowDifferences);
                                this.SetDifferenceState(targetVertex, DifferenceStateEnum.DifferentDevice);
                                if (comparisonState == ComparisonDeviceEnum.Real)
                                {
                                    // A Real neighbour was built from a model vertex, so its
                                    // ModelVertex is set; a Snapshot neighbour likewise has
                                    // ComparisonVertex.
                                    this.SetDifferenceState(targetVertex.ModelVertex, DifferenceStateEnum.DifferentDevice);
                                }

                                if (comparisonState == ComparisonDeviceEnum.Snapshot)
                                {
                                    this.SetDifferenceState(targetVertex.ComparisonVertex, DifferenceStateEnum.DifferentDevice);
                                }
                            }
                        }
                        else
                        {
                            // We must validate the constraints here as well, because partial checks might have been done
                            this.ValidateConstraints(targetVertex);
                        }
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Only vertices with both inputs are checked. Each enabled criterion compares the two
        /// devices and ORs a difference type into the merged vertex: names compare
        /// case-insensitively; order numbers match with '*' wildcards or when one is a
        /// case-insensitive prefix of the other; IP address strings must be equal; firmware
        /// compares case-insensitively or by prefix; modules use the flag from CompareModules.
        /// </summary>
        private void ValidateConstraints(DorroroVertex targetVertex)
        {
            if (targetVertex.ModelVertex != null && targetVertex.ComparisonVertex != null)
            {
                var modelDevice = targetVertex.ModelVertex.DeviceData.Device;
                var compareDevice = targetVertex.ComparisonVertex.DeviceData.Device;
                if (this.IsEvaluated(ComparisonCriteriaEnum.Name))
                {
                    if (!this.EqualsLowerCase(modelDevice.DeviceName, compareDevice.DeviceName))
                    {
                        this.SetDifferences(targetVertex, DifferenceTypeEnum.DifferentName);
                    }
                }

                if (this.IsEvaluated(ComparisonCriteriaEnum.OrderNumber))
                {
                    if (!this.CompareOrderNumbers(modelDevice.IMRecord.OrderID, compareDevice.IMRecord.OrderID) &&
                        !this.EqualsStart(modelDevice.IMRecord.OrderID, compareDevice.IMRecord.OrderID))
                    {
                        this.SetDifferences(targetVertex, DifferenceTypeEnum.DifferentOrderNumber);
                    }
                }

                if (this.IsEvaluated(ComparisonCriteriaEnum.IpAddress))
                {
                    // String.Equals with StringComparison.InvariantCulture, so case matters for
                    // addresses.
                    if (!modelDevice.IPAddress.Equals(compareDevice.IPAddress, StringComparison.InvariantCulture))
                    {
                        this.SetDifferences(targetVertex, DifferenceTypeEnum.DifferentIpAddress);
                    }
                }

                if (this.IsEvaluated(ComparisonCriteriaEnum.FwVersion))
                {
                    if (!this.EqualsLowerCase(modelDevice.IMRecord.SoftwareRevision, compareDevice.IMRecord.SoftwareRevision) &&
                        !this.EqualsStart(modelDevice.IMRecord.SoftwareRevision, compareDevice.IMRecord.SoftwareRevision))
                    {
                        this.SetDifferences(targetVertex, DifferenceTypeEnum.DifferentFwVersion);
                    }
                }
                
                if (this.IsEvaluated(ComparisonCriteriaEnum.Modules))
                {
                    if (targetVertex.DeviceData.AreModulesDifferent)
                    {
                        this.SetDifferences(targetVertex, DifferenceTypeEnum.DifferentModules);
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Copies the first module's IMRecord onto the device; a device without modules is left as
        /// it is.
        /// </summary>
        private void FixDevice(IDevice device)
        {
            var module = device.Modules.FirstOrDefault();
            if (module != null)
            {
                device.IMRecord = module.IMRecord;
            }
        }
        /// <summary>
        /// Both null or empty counts as equal, one empty as different; otherwise true when the
        /// shorter string is a case-insensitive prefix of the longer. Example: "a1" against "A1.5"
        /// is true.
        /// </summary>
        private bool EqualsStart(string softwareRevision1, string softwareRevision2)
        {
            var result = string.IsNullOrEmpty(softwareRevision1) && string.IsNullOrEmpty(softwareRevision2);
            if (!string.IsNullOrEmpty(softwareRevision1) && !string.IsNullOrEmpty(softwareRevision2))
            {
                result = softwareRevision1.Length >= softwareRevision2.Length 
                    ? softwareRevision1.ToLowerInvariant().StartsWith(softwareRevision2.ToLowerInvariant()) 
                    : softwareRevision2.ToLowerInvariant().StartsWith(softwareRevision1.ToLowerInvariant());
            }
            return result;
        }

        /// <summary>
        /// Requires both ModelVertex and ComparisonVertex; the merged vertex shows the difference
        /// type while both inputs are marked DifferentDevice. Range is not checked here.
        /// </summary>
        private void SetDifferences(DorroroVertex targetVertex, DifferenceTypeEnum difference)
        {
            // Both
            targetVertex.DeviceData.DifferenceState = DifferenceStateEnum.ShowDifferences;
            targetVertex.DeviceData.DifferenceType |= difference;

            // Model and Snapshot
            targetVertex.ModelVertex.DeviceData.DifferenceState = DifferenceStateEnum.DifferentDevice;
            targetVertex.ComparisonVertex.DeviceData.DifferenceState = DifferenceStateEnum.DifferentDevice;
        }

        /// <summary>
        /// Edge-level marking over the whole graph after MarkDifferences, gated by Connections. A
        /// one-sided edge between two Both vertices becomes DifferentConnection on the target of a
        /// rival edge to the same vertex with another target port, or else a different partner; an
        /// edge with a one-sided end marks both ends ShowDifferences, the one-sided ends
        /// MissingDevice, and the inputs on the edge's side DifferentDevice.
        /// </summary>
        public void CompareAllPorts(DorroroGraph graph)
        {
            if (!this.IsEvaluated(ComparisonCriteriaEnum.Connections))
            {
                return;
            }

            foreach (var vertex in graph.Vertices)
            {
                if (this.IsEvaluated(ComparisonCriteriaEnum.Range) && !this.IsDeviceInRange(vertex.DeviceData.Device))
                {
                    vertex.DeviceData.DifferenceState = DifferenceStateEnum.NotInRange;
                    vertex.DeviceData.ErrorText = string.Format(Resources.ToolTip_ComparisonModule_Styles_ComparisonDevice_NotInRange, this.FromIpAddress, this.ToIpAddress);
                    continue;
                }

                foreach (DorroroEdge edge in vertex.Edges.ValueList)
                {
                    if (edge.ComparisonState != ComparisonDeviceEnum.Both)
                    {
                        if (edge.Target.DeviceData.ComparisonState == ComparisonDeviceEnum.Both && edge.Source.DeviceData.ComparisonState == ComparisonDeviceEnum.Both)
                        {
                            // Unlike ComparePorts, the source port is not compared, so any other
                            // edge to the same vertex with a different target port counts. Its
                            // target is Both, so SetDifferences finds both inputs.
                            var similarEdges = vertex.Edges.ValueList.Where(p => p != edge && p.TargetPort != edge.TargetPort && p.Target == edge.Target).ToList();
                            if (similarEdges.Any())
                            {
                                // DifferentConnection: more connections u can see from that port
                                foreach (var item in similarEdges)
                                {
                                    // Set Error Marker on every affected port
                                    SetDifferences(item.Target, DifferenceTypeEnum.DifferentConnection);
                                }

                                continue;
                            }

                            this.DetectDifferentPartner(vertex, edge);
                        }
                        else
                        {
                            // SetDifferenceState keeps an out-of-range end at NotInRange instead.
                            this.SetDifferenceState(edge.Target, DifferenceStateEnum.ShowDifferences);
                            this.SetDifferenceState(edge.Source, DifferenceStateEnum.ShowDifferences);

                            if (edge.Target.DeviceData.ComparisonState != ComparisonDeviceEnum.Both)
                            {
                                edge.Target.DeviceData.DifferenceType |= DifferenceTypeEnum.MissingDevice;
                            }

                            if (edge.Source.DeviceData.ComparisonState != ComparisonDeviceEnum.Both)
                            {
                                edge.Source.DeviceData.DifferenceType |= DifferenceTypeEnum.MissingDevice;
                            }

                            // A Real edge joins merged vertices built from model vertices, so
                            // ModelVertex is set at both ends; the same holds for Snapshot edges
                            // and ComparisonVertex.
                            if (edge.ComparisonState == ComparisonDeviceEnum.Real)
                            {
                                this.SetDifferenceState(edge.Target.ModelVertex, DifferenceStateEnum.DifferentDevice);
                                this.SetDifferenceState(edge.Source.ModelVertex, DifferenceStateEnum.DifferentDevice);
                            }

                            if (edge.ComparisonState == ComparisonDeviceEnum.Snapshot)
                            {
                                this.SetDifferenceState(edge.Target.ComparisonVertex, DifferenceStateEnum.DifferentDevice);
                                this.SetDifferenceState(edge.Source.ComparisonVertex, DifferenceStateEnum.DifferentDevice);
                            }

                            this.DetectDifferentPartner(vertex, edge);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Range-aware setter: outside the configured range the vertex gets NotInRange with its
        /// tooltip instead of the requested state. The vertex must not be null.
        /// </summary>
        private void SetDifferenceState(DorroroVertex vertex, DifferenceStateEnum state)
        {
            if (!this.IsEvaluated(ComparisonCriteriaEnum.Range) || this.IsDeviceInRange(vertex.DeviceData.Device))
            {
                vertex.DeviceData.DifferenceState = state;
            }
            else
            {
                vertex.DeviceData.DifferenceState = DifferenceStateEnum.NotInRange;
                vertex.DeviceData.ErrorText = string.Format(Resources.ToolTip_ComparisonModule_Styles_ComparisonDevice_NotInRange, this.FromIpAddress, this.ToIpAddress);
            }
        }

        /// <summary>
        /// Acts only when this is the vertex's sole edge to that target; the source then shows
        /// DifferentPartner plus DifferentPartner1 for a Real edge or DifferentPartner2 for a
        /// Snapshot edge, and its existing inputs are marked DifferentDevice. States here are set
        /// without the range check.
        /// </summary>
        private void DetectDifferentPartner(DorroroVertex vertex, DorroroEdge edge)
        {
            if (vertex.Edges.ValueList.Where(p => p.Target == edge.Target).ToList().Count == 1)
            {
                edge.Source.DeviceData.DifferenceState = DifferenceStateEnum.ShowDifferences;
                edge.Source.DeviceData.DifferenceType |= DifferenceTypeEnum.DifferentPartner;

                // Set Error Markers on both affected vertices
                if (edge.ComparisonState == ComparisonDeviceEnum.Real)
                {
                    if (edge.Source.ModelVertex != null)
                    {
                        edge.Source.ModelVertex.DeviceData.DifferenceState = DifferenceStateEnum.DifferentDevice;
                    }

                    if (edge.Source.ComparisonVertex != null)
                    {
                        edge.Source.ComparisonVertex.DeviceData.DifferenceState = DifferenceStateEnum.DifferentDevice;
                    }

                    edge.Source.DeviceData.DifferenceType |= DifferenceTypeEnum.DifferentPartner1;
                }

                if (edge.ComparisonState == ComparisonDeviceEnum.Snapshot)
                {
                    if (edge.Source.ComparisonVertex != null)
                    {
                        edge.Source.ComparisonVertex.DeviceData.DifferenceState = DifferenceStateEnum.DifferentDevice;
                    }

                    if (edge.Source.ModelVertex != null)
                    {
                        edge.Source.ModelVertex.DeviceData.DifferenceState = DifferenceStateEnum.DifferentDevice;
                    }

                    edge.Source.DeviceData.DifferenceType |= DifferenceTypeEnum.DifferentPartner2;
                }
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// The worker reads these while it runs, so set them before calling
        /// CreateTopologyWithChanges.
        /// </summary>
        public void SetConfiguration(ComparisonCriteriaEnum criteria, IPAddress fromIpAddress, IPAddress toIpAddress)
        {
            this.Criteria = criteria;
            this.FromIpAddress = fromIpAddress;
            this.ToIpAddress = toIpAddress;
        }

        /// <summary>
        /// HasFlag with a combined value is true only when every bit of it is set.
        /// </summary>
        private bool IsEvaluated(ComparisonCriteriaEnum criterium)
        {
            return this.Criteria.HasFlag(criterium);
        }

        private bool IsDeviceInRange(IDevice device)
        {
            // In range when any interface address parses and IsInRange accepts it for
            // FromIpAddress and ToIpAddress; unparseable addresses are ignored, and a device with
            // no interfaces is out of range.
            return device.Interfaces.Any(p => this.IsIpAddressInRange(p.IpAddress));
        }

        private bool IsIpAddressInRange(string ipAddress)
        {
            var result = false;
            if (IPAddress.TryParse(ipAddress, out var address))
            {
                result = address.IsInRange(this.FromIpAddress, this.ToIpAddress);
            }

            return result;
        }

        private bool EqualsLowerCase(string first, string second)
        {
            // Null and empty are treated alike: both empty is equal, one empty is not; otherwise
            // the strings are compared after lower-casing.
            var result = string.IsNullOrEmpty(first) && string.IsNullOrEmpty(second);
            if (!string.IsNullOrEmpty(first) && !string.IsNullOrEmpty(second))
            {
                var firstLowerCase = first.ToLowerInvariant();
                var secondLowerCase = second.ToLowerInvariant();
                result = firstLowerCase.Equals(secondLowerCase, StringComparison.InvariantCulture);
            }

            return result;
        }

        /// <summary>
        /// Case-insensitive, same length required, and '*' on either side matches any character.
        /// Example: "ab*d" against "ABxD" is true; "abc" against "abcd" is false here, though
        /// EqualsStart may still accept it.
        /// </summary>
        private bool CompareOrderNumbers(string orderNumber1, string orderNumber2)
        {
            if (orderNumber1 == null || orderNumber2 == null)
            {
                return false;
            }
            var firstLowerCase = orderNumber1.ToLowerInvariant();
            var secondLowerCase = orderNumber2.ToLowerInvariant();

            if (firstLowerCase.Length != secondLowerCase.Length)
            {
                return false;
            }

            for (var i = 0; i < firstLowerCase.Length; i++)
            {
                if (firstLowerCase[i] != '*' && secondLowerCase[i] != '*' && firstLowerCase[i] != secondLowerCase[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
