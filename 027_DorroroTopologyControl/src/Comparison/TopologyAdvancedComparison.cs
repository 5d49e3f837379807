/*
 * Pairs the devices of a model topology with those of a compared topology, builds one combined
 * graph whose vertices and edges exist on both sides or on one side only, and marks device and
 * port differences on it. CreateTopologyWithChanges stores the inputs and starts a
 * BackgroundWorker that runs CreateComparisonTopology. The stages of that method share state
 * through fields and must run in the order it calls them. Callback then receives the resulting
 * TopologyViewModel, or the worker's exception is rethrown. Matching scores same-label vertices by
 * neighborhood, ports and modules, fixes clear pairs, propagates along edges and tries ambiguous
 * candidates in rounds. ComparePorts and ClearDifferentPorts set and reset port details for a
 * highlighted vertex.
 */
namespace Dorroro.TopologyControl.Comparison
{
   using GraphSharp.Algorithms.AlgorithmDataStructures;

   using Dorroro.Domain;
   using Dorroro.Domain.Enums;
   using Dorroro.Gui.Common.Controls;
   using Dorroro.TopologyControl.CustomGraph;
   using Dorroro.TopologyControl.DeviceEncapsulations;
   using Dorroro.TopologyControl.Enums;
   using Dorroro.TopologyControl.Helpers;
   using Dorroro.TopologyControl.Properties;
   using Dorroro.TopologyControl.ViewModels;

   using Velteza.Common.Extensions;
   using Velteza.PlatformDependent.Collections.SerializableCollections;

   using System;
   using System.Collections.Generic;
   using System.Collections.ObjectModel;
   using System.ComponentModel;
   using System.Linq;
   using System.Net;
   using System.Runtime.ExceptionServices;

   /// <summary>
   /// All matching stages read and write the fields below instead of passing results as arguments,
   /// so CreateTopologyWithChanges resets them before each run and the stages depend on being
   /// called in sequence.
   /// </summary>
   public class TopologyAdvancedComparison : IDisposable
   {
      #region Fields

      /// <summary>
      /// Liste aller bereits erstellten Geräte.
      /// </summary>
      private ObservableDictionary<IDevice, DorroroVertex> createdVertices;

      /// <summary>
      /// Liste aller bereits erstellter Kanten.
      /// </summary>
      private List<DorroroEdge> createdEdges;

      /// <summary>
      /// Die Anzahl nötiger Zuordnungsversuche.
      /// </summary>
      private int currentGuessCount;

      /// <summary>
      /// Gibt an wie optimal der aktuell beste Zuordnungsversuch ist.
      /// </summary>
      /// <remarks>
      /// Je niedriger der Wert ist, desto besser ist die Zuordnung.
      /// </remarks>
      private int minAssignmentCost;

      /// <summary>
      /// True while a guess is pending for the current round. CreateNewGuess opens a new GuessState
      /// only when this is false, so at most one guess exists at a time. EvaluateAssignments sets
      /// it at the start of each round.
      /// </summary>
      private bool oneGuess;

      /// <summary>
      /// The one open choice between several candidates for a model vertex. FindMatches keeps
      /// starting new rounds while it is non-null, trying one candidate per round until
      /// EvaluateAssignments settles it.
      /// </summary>
      private GuessState guess;

      /// <summary>
      /// Pairs found in the current round: a copy of assignments extended by neighbor propagation.
      /// After the last round AprioryCompareTopologies copies it into assignments as the final
      /// result.
      /// </summary>
      private Dictionary<DorroroVertex, DorroroVertex> tempAssignments;

      /// <summary>
      /// Work list of pairs whose neighbors still need to be examined. AssignMatchToModel adds
      /// every new pair here, so propagation continues from freshly matched vertices within the
      /// same pass.
      /// </summary>
      private Dictionary<DorroroVertex, DorroroVertex> openDict;

      /// <summary>
      /// Model vertex to compared vertex. AssignMatches fills it with mutually best pairs,
      /// FindDirectMatches and each settled guess extend it, and it is finally replaced with the
      /// last round's tempAssignments; CreateComparisonVertices reads it.
      /// </summary>
      private Dictionary<DorroroVertex, DorroroVertex> assignments;

      /// <summary>
      /// For each model vertex that was scored against at least one compared vertex of its label,
      /// the list of those candidates. During matching only its Count is read, as the number of
      /// model vertices that could be paired.
      /// </summary>
      private Dictionary<DorroroVertex, List<DorroroVertex>> possibleMatchesDict;

      /// <summary>
      /// Label-keyed input collections as passed in, still including submodule vertices;
      /// FindPossibleMatches iterates these.
      /// </summary>
      private IDictionary<DeviceLabel, ObservableCollection<DorroroVertex>> modelVerticesDict;
      private IDictionary<DeviceLabel, ObservableCollection<DorroroVertex>> comparableVerticesDict;
      /// <summary>
      /// Flat lists of the input vertices without submodules; most other stages iterate these.
      /// </summary>
      private IList<DorroroVertex> modelVertices;
      private IList<DorroroVertex> comparableVertices;
      /// <summary>
      /// Input connections of each topology, which CreateModelEdges and CreateComparedEdges turn
      /// into combined edges.
      /// </summary>
      private IList<DorroroEdge> modelConnections;
      private IList<DorroroEdge> comparableConnections;

      /// <summary>
      /// Every PortData that ComparePorts changed, kept so ClearDifferentPorts can reset them; a
      /// port can be listed more than once.
      /// </summary>
      private readonly List<PortData> differentPorts = new List<PortData>();

      /// <summary>
      /// Result of the last background run, handed to Callback when the worker completes.
      /// </summary>
      private TopologyViewModel comparisonTopology;

      /// <summary>
      /// The model vertex whose candidate list CompareModelWithMatches last fetched from
      /// possibleMatchesDict, so the lookup is done once per model instead of once per candidate.
      /// </summary>
      private DorroroVertex currentModel;
      
      /// <summary>
      /// When true, module-based scoring and checks are skipped, CompareModulesStep7 replaces
      /// CompareModules, and GetDirectMatches offers only first-level neighbors.
      /// </summary>
      private bool isStep7;
      #endregion

      #region Constructor
      public TopologyAdvancedComparison()
      {
         // All criteria except IpRange are on by default, so range filtering stays off until
         // SetConfiguration or Criteria enables it.
         this.Criteria =
            ComparisonCriteriaEnum.Name |
            ComparisonCriteriaEnum.FwVersion |
            ComparisonCriteriaEnum.IpAddress |
            ComparisonCriteriaEnum.Modules |
            ComparisonCriteriaEnum.OrderNumber |
            ComparisonCriteriaEnum.Ports;
      }

      #endregion

      #region properties

      /// <summary>
      /// Flag set of the checks to apply; IsEvaluated tests single flags with HasFlag.
      /// </summary>
      public ComparisonCriteriaEnum Criteria { get; set; }

      /// <summary>
      /// Lower and upper bound of the address range used when IpRange is set; SetConfiguration puts
      /// them in order.
      /// </summary>
      public IPAddress FromIpAddress { get; set; }

      public IPAddress ToIpAddress { get; set; }

      #endregion

      #region Methods

      /// <summary>
      /// Restores every port touched by ComparePorts to neutral values and empties the list.
      /// Resetting a port that is listed twice does no harm, because the same constants are written
      /// each time.
      /// </summary>
      public void ClearDifferentPorts()
      {
         foreach (var portData in this.differentPorts)
         {
            portData.ViewDetails = ViewDetails.Unknown;
            portData.DifferenceType = DifferenceTypeEnum.None;
            portData.ComparisonPort = null;
            portData.RemoteNameOfStation = string.Empty;
            portData.ComparisonRemoteNameOfStation = string.Empty;
            portData.PartnerPort = null;
            portData.IsDifferent = false;
         }

         this.differentPorts.Clear();
      }

      /// <summary>
      /// Sets per-port difference details for the highlighted vertex and for each vertex its edges
      /// reach, skipping edges present in both topologies. Each remaining edge is treated in one of
      /// two ways. A connection between two matched devices that moved to another port goes to
      /// FindDifferentConnections. Otherwise the edge's one-sided ends are marked as missing
      /// devices and FindMissingPartners checks its partner. Changed ports are collected so
      /// ClearDifferentPorts can undo this.
      /// </summary>
      public void ComparePorts(DorroroVertex highlightedVertex)
      {
         // Port details are only produced when the Ports criterion is enabled.
         if(!IsEvaluated(ComparisonCriteriaEnum.Ports))
         {
            return;
         }

         // The highlighted vertex goes first, followed by each edge target; a target reached over
         // two edges is listed and processed twice.
         var highlightedVertices = highlightedVertex.Edges.ValueList.Select(p => p.Target).ToList();
         highlightedVertices.Insert(0, highlightedVertex);
         
         foreach(var pv in highlightedVertices)
         {
            foreach(var edge in pv.Edges.ValueList)
            {
               // With range filtering on, edges of out-of-range vertices are left unmarked.
               if(IsEvaluated(ComparisonCriteriaEnum.IpRange) && !IsDeviceInRange(pv.DeviceData.Device))
               {
                  continue;
               }

               // Edges present in both topologies need no port marking.
               if(edge.ComparisonState == ComparisonDeviceEnum.Both)
               {
                  continue;
               }
               
               // Both devices are matched, so a second edge from the same source port to the same
               // target but landing on another target port means the link moved. Example: one edge
               // from port 1 to target port 2 and another from port 1 to target port 3 between the
               // same pair.
               if(edge.Target.DeviceData.ComparisonState == ComparisonDeviceEnum.Both &&
                  edge.Source.DeviceData.ComparisonState == ComparisonDeviceEnum.Both)
               {
                  var similarEdges = pv.Edges.ValueList.Where(
                     p => p != edge &&
                        p.SourcePort == edge.SourcePort &&
                        p.TargetPort != edge.TargetPort &&
                        p.Target == edge.Target).ToList();

                  if(similarEdges.Any())
                  {
                     FindDifferentConnections(edge, similarEdges);
                     continue;
                  }
               }
                  
               // A source that exists on only one side gets its port marked as leading to a
               // missing device. Differences2 is chosen for Snapshot edges and Differences1
               // otherwise, and the remote station name comes from the other end.
               if(edge.Source.DeviceData.DifferenceState != DifferenceStateEnum.NotInRange && edge.Source.DeviceData.ComparisonState != ComparisonDeviceEnum.Both)
               {
                  var port = edge.SourcePort;
                  
                  port.ViewDetails |= edge.ComparisonState == ComparisonDeviceEnum.Snapshot ? ViewDetails.Differences2 : ViewDetails.Differences1;
                  port.MissingRemoteNameOfStation = edge.Target.DeviceData.Device.NameOfStation;
                  port.DifferenceType |= DifferenceTypeEnum.MissingDevice;
                  this.differentPorts.Add(port);
               }  

               // The target end is treated the same way with source and target swapped.
               if(edge.Target.DeviceData.DifferenceState != DifferenceStateEnum.NotInRange
               && edge.Target.DeviceData.ComparisonState != ComparisonDeviceEnum.Both)
               {
                  var port = edge.TargetPort;

                  port.ViewDetails |= edge.ComparisonState == ComparisonDeviceEnum.Snapshot ? ViewDetails.Differences2 : ViewDetails.Differences1;
                  port = edge.TargetPort;
                  port.MissingRemoteNameOfStation = edge.Source.DeviceData.Device.NameOfStation;
                  port.DifferenceType |= DifferenceTypeEnum.MissingDevice;
                  this.differentPorts.Add(port);
               }

               // The edge is still checked for a different partner after any missing-device
               // marking.
               FindMissingPartners(pv, edge);
            }
         }
      }

      /// <summary>
      /// Marks a port whose edge to this target connects to a different partner than on the other
      /// side. It applies only to a vertex present in both topologies with exactly one edge from
      /// this source port to this target. For Model edges the partner is the port with the same
      /// number on the compared device. For Snapshot edges with both ends in range, the method also
      /// records the station name found at the target's port. A port set by either branch is
      /// flagged different and shown in both difference views.
      /// </summary>
      private void FindMissingPartners(DorroroVertex highlightedVertex, DorroroEdge edge)
      {
         var similarEdges = highlightedVertex.Edges.ValueList.Where(
            p => p.Target == edge.Target && p.SourcePort == edge.SourcePort).ToList();

         if(highlightedVertex.DeviceData.ComparisonState == ComparisonDeviceEnum.Both &&
            similarEdges.Count == 1)
         {
            PortData port = null;
            if(edge.Source.DeviceData.DifferenceState != DifferenceStateEnum.NotInRange && edge.ComparisonState == ComparisonDeviceEnum.Model)
            {
               port = edge.SourcePort;
               // GetPortByPortNumber returns an empty Port when the compared device has no port
               // with this number.
               port.PartnerPort = GetPortByPortNumber(edge.Source.ComparisonVertex, edge.SourcePortIndex);
               port.DifferenceType |= DifferenceTypeEnum.DifferentPartner1;
            }

            if(edge.Source.DeviceData.DifferenceState != DifferenceStateEnum.NotInRange
            && edge.Target.DeviceData.DifferenceState != DifferenceStateEnum.NotInRange
            && edge.ComparisonState == ComparisonDeviceEnum.Snapshot)
            {
               port = edge.SourcePort;
               var portByPortNumber = GetPortByPortNumber(edge.Target.ComparisonVertex, edge.TargetPortIndex);
               port.ComparisonRemoteNameOfStation = portByPortNumber.NameOfStation;
               port.PartnerPort = GetPortByPortNumber(edge.Source.ComparisonVertex, edge.SourcePortIndex);
               port.DifferenceType |= DifferenceTypeEnum.DifferentPartner2;
            }

            if(port != null)
            {
               port.IsDifferent = true;
               port.ViewDetails |= ViewDetails.Differences1;
               port.ViewDetails |= ViewDetails.Differences2;
               this.differentPorts.Add(port);
            }
         }
      }

      /// <summary>
      /// For each other edge that shares this edge's source port and target, copies the differing
      /// port onto this edge's target or source port as ComparisonPort and flags
      /// DifferentConnection. Model edges show the result in Differences1. Snapshot edges show it
      /// in Differences2 and also take the remote station name from the other edge's port on the
      /// compared device.
      /// </summary>
      private void FindDifferentConnections(DorroroEdge edge, List<DorroroEdge> similarEdges)
      {
         foreach(var tempEdge in similarEdges)
         {
            PortData port = null;

            //ModellTarget
            if(tempEdge.Target.DeviceData.DifferenceState != DifferenceStateEnum.NotInRange
            && tempEdge.TargetPortIndex != edge.TargetPortIndex)
            {
               // Example: this edge ends on target port 2 and the other edge on port 3, so target
               // port 2 gets port 3 as its ComparisonPort.
               port = edge.TargetPort;
               if(edge.ComparisonState == ComparisonDeviceEnum.Model)
               {
                  port.ComparisonPort = tempEdge.TargetPort.Port;
                  port.ViewDetails |= ViewDetails.Differences1;
               }

               if(edge.ComparisonState == ComparisonDeviceEnum.Snapshot)
               {
                  var targerPort = GetPortByPortNumber(tempEdge.Source.ComparisonVertex, tempEdge.SourcePortIndex);
                  port.RemoteNameOfStation = targerPort.NameOfStation;
                  port.ComparisonPort = tempEdge.TargetPort.Port;
                  port.ViewDetails |= ViewDetails.Differences2;
               }

               if(port != null)
               {
                  port.IsDifferent = true;
                  port.DifferenceType |= DifferenceTypeEnum.DifferentConnection;
                  this.differentPorts.Add(port);
               } 
            }

            //ModellSource
            if(tempEdge.Source.DeviceData.DifferenceState != DifferenceStateEnum.NotInRange
            && tempEdge.SourcePortIndex != edge.SourcePortIndex)
            {
               // The same marking applies to the source side when the two edges leave from
               // different port indices.
               port = edge.SourcePort;
               if(edge.ComparisonState == ComparisonDeviceEnum.Model)
               {
                  port.ComparisonPort = tempEdge.SourcePort.Port;
                  port.ViewDetails |= ViewDetails.Differences1;
               }

               if(edge.ComparisonState == ComparisonDeviceEnum.Snapshot)
               {
                  var targerPort = GetPortByPortNumber(tempEdge.Target.ComparisonVertex, tempEdge.TargetPortIndex);
                  port.RemoteNameOfStation = targerPort.NameOfStation;
                  port.ComparisonPort = tempEdge.SourcePort.Port;
                  port.ViewDetails |= ViewDetails.Differences2;
               }

               if(port != null)
               {
                  port.IsDifferent = true;
                  this.differentPorts.Add(port);
                  port.DifferenceType |= DifferenceTypeEnum.DifferentConnection;
               } 
            }
         }
      }
      
      /// <summary>
      /// Looks up a port by number in the vertex's PortDataDict and falls back to a freshly created
      /// Port, not null, when no entry has that number.
      /// </summary>
      private IPort GetPortByPortNumber(DorroroVertex currentVertex, int portNumber)
      {
         IPort port = new Port();

         var currentPort = currentVertex.DeviceData.PortDataDict.Values.FirstOrDefault(p => p.PortNumber == portNumber);
         if(currentPort != null)
         {
            port = currentPort.Port;
         }

         return port;
      }

      /// <summary>
      /// Returns the candidates numbered for display. Those with a similarity score for
      /// selectedVertex come first, highest score first, and the rest follow in input order. Each
      /// candidate's DeviceOption is overwritten with its 1-based position. Example: A scored 5, B
      /// unscored and C scored 9 give C as 1, A as 2 and B as 3.
      /// </summary>
      public ObservableCollection<DorroroVertex> OrderPossibleMatches(DorroroVertex selectedVertex, IEnumerable<DorroroVertex> possibleMatchesList)
      {
         ObservableCollection<DorroroVertex> result = new ObservableCollection<DorroroVertex>();
         result = OrderMatches(selectedVertex, possibleMatchesList);

         // Unscored candidates continue the numbering after the scored ones.
         var index = result.Count;
         foreach( var possibleMatch in possibleMatchesList )
         {
            if(!result.Contains(possibleMatch))
            {
               index++;
               possibleMatch.DeviceData.DeviceOption = index.ToString();
               result.Add(possibleMatch);
            }
         }

         return result;
      }

      /// <summary>
      /// Keeps only candidates with an entry in selectedVertex.Similarity and sorts them by that
      /// score, highest first. OrderByDescending is stable, so equal scores keep their input order.
      /// </summary>
      private static ObservableCollection<DorroroVertex> OrderMatches(DorroroVertex selectedVertex, IEnumerable<DorroroVertex> possibleMatchesList)
      {
         var orderedMatches = possibleMatchesList.Where(s => selectedVertex.Similarity.ContainsKey(s)).OrderByDescending(p => selectedVertex.Similarity[p]);

         var orderedList = new ObservableCollection<DorroroVertex>();
         var index = 0;
         foreach( var item in orderedMatches )
         {
            index++;
            item.DeviceData.DeviceOption = index.ToString();

            orderedList.Add(item);
         }

         return orderedList;
      }

      /// <summary>
      /// Starts an asynchronous comparison and returns at once; the result arrives through
      /// Callback. All matching state is reset first, so results from a previous run do not carry
      /// into this one.
      /// </summary>
      public void CreateTopologyWithChanges(
         IDictionary<DeviceLabel, ObservableCollection<DorroroVertex>> origModelVertices,
         IList<DorroroEdge> modelConnections,
         IDictionary<DeviceLabel, ObservableCollection<DorroroVertex>> origComparableVertices,
         IList<DorroroEdge> comparableConnections,
         bool isStep7)
      {
         this.isStep7 = isStep7;

         // Round 1 makes FindMatches run at least once, and the maximal cost lets the first
         // evaluated guess always become the best.
         this.currentGuessCount = 1;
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

         // Submodule vertices are kept out of the flat lists, so they get no combined vertex and
         // connections to them are dropped later. FindPossibleMatches still scores them through
         // the label dictionaries.
         foreach(var entry in origModelVertices)
         {
            foreach(var vertex in entry.Value)
            {
               if(!vertex.DeviceData.Device.RunState.HasFlag(DeviceTopologyState.IsSubModule))
               {
                  this.modelVertices.Add(vertex);
               }
            }
         }

         foreach(var entry in origComparableVertices)
         {
            foreach(var vertex in entry.Value)
            {
               if(!vertex.DeviceData.Device.RunState.HasFlag(DeviceTopologyState.IsSubModule))
               {
                  this.comparableVertices.Add(vertex);
               }
            }
         }

         // A new worker is created for each run with this run's handlers attached; DoWork runs the
         // whole pipeline off the calling thread.
         this.Worker = new BackgroundWorker();
         Worker.DoWork += Worker_DoWork;
         Worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
         Worker.WorkerSupportsCancellation = true;
         Worker.RunWorkerAsync();
      }

      private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
      {
         // An exception from the pipeline is rethrown here with its original stack trace, so
         // Callback is reached only on success.
         if(e.Error != null)
         {
            ExceptionDispatchInfo.Capture(e.Error).Throw();
         }

         Callback?.Invoke(this.comparisonTopology);
      }

      private void Worker_DoWork(object sender, DoWorkEventArgs e)
      {
         CreateComparisonTopology();
      }

      /// <summary>
      /// Runs the stages in dependency order. States are reset, then vertices are paired, and
      /// combined vertices are built from the pairs. Model edges are created before compared edges
      /// so that matching compared edges can be merged into them. Edge lists are rebuilt before any
      /// stage that walks vertex edges.
      /// </summary>
      private void CreateComparisonTopology()
      {
         ClearComparison();
         AprioryCompareTopologies();
         CreateComparisonVertices();
         CreateModelEdges();
         CreateComparedEdges();

         var combinedGraph = new DorroroGraph();
         combinedGraph.AddVertexRange(this.createdVertices.Values);
         combinedGraph.AddEdgeRange(this.createdEdges);

         // CreateEdgeLists must run before MarkDifferences and CompareAllPorts, which read each
         // vertex's Edges.
         CreateEdgeLists(combinedGraph);
         MarkDifferences(combinedGraph);
         CompareAllPorts(combinedGraph);
         // The view model also receives createdVertices, keyed by device.
         this.comparisonTopology = new TopologyViewModel(combinedGraph, this.createdVertices);
      }

      /// <summary>
      /// Replaced by each CreateTopologyWithChanges call.
      /// </summary>
      public BackgroundWorker Worker { get; set; }

      /// <summary>
      /// Invoked with the finished TopologyViewModel; when it is null, the result is not delivered.
      /// </summary>
      public ComparisonDelegate Callback { get; set; }


      /// <summary>
      /// Setzt den Differenzzustand aller Modell- und Vergleichsknoten zurück.
      /// </summary>
      private void ClearComparison()
      {
         // The reset matters because later stages only raise these original vertices to
         // DifferentDevice or NotInRange and never lower them, so marks from a previous run would
         // otherwise remain.
         foreach(var modelVertex in this.modelVertices)
         {
            modelVertex.DeviceData.DifferenceState = DifferenceStateEnum.Identical;
            modelVertex.DeviceData.DifferenceType = DifferenceTypeEnum.None;
         }

         foreach(var comparisonVertex in this.comparableVertices)
         {
            comparisonVertex.DeviceData.DifferenceState = DifferenceStateEnum.Identical;
            comparisonVertex.DeviceData.DifferenceType = DifferenceTypeEnum.None;
         }
      }

      /// <summary>
      /// Zuordnung der Knoten</summary>
      private void AprioryCompareTopologies()
      {
         // Pairing runs in stages. Every vertex first gets a two-level neighbor map, then
         // same-label vertices get similarity scores. Mutually best unique pairs become fixed
         // anchors, and propagation extends from them along edges. Where propagation meets several
         // candidates, guessing rounds try them. The final pairs come from the last round's
         // tempAssignments.
         ClearVertices();

         foreach(var vertex in this.modelVertices)
         {
            FindNeighbors(vertex);
         }

         foreach(var vertex in this.comparableVertices)
         {
            FindNeighbors(vertex);
         }

         FindPossibleMatches();
         OrderSimilarity(this.modelVertices, this.comparableVertices);
         AssignMatches(this.modelVertices, this.comparableVertices);

         FindDirectMatches();
         FindMatches();


         this.assignments = this.tempAssignments.ToDictionary(entry => entry.Key, entry => entry.Value);
      }

      /// <summary>
      /// Runs propagation rounds. Each round raises currentGuessCount, which makes the previous
      /// round's marks stale so vertices can be paired again. If a guess is pending,
      /// EvaluateAssignments scores the previous round. tempAssignments then restarts from the
      /// confirmed assignments. The loop ends after the first round that finishes with no guess
      /// pending.
      /// </summary>
      private void FindMatches()
      {
         var previousMatchCount = 0;

         while(this.currentGuessCount == 1 || this.guess != null)
         {
            this.currentGuessCount++;

            this.oneGuess = EvaluateAssignments();

            this.tempAssignments = this.assignments.ToDictionary(entry => entry.Key, entry => entry.Value);
            
            previousMatchCount = 0;
            // Propagation repeats until a full pass adds no pairs; each pass restarts from all
            // pairs known so far.
            while(this.tempAssignments.Count > previousMatchCount)
            {
               this.openDict = this.tempAssignments.ToDictionary(entry => entry.Key, entry => entry.Value);
               previousMatchCount = this.tempAssignments.Count;

               // openDict can grow while it is drained, because AssignMatchToModel adds every new
               // pair to it.
               while(this.openDict.Count > 0)
               {
                  var nextEntry = this.openDict.First();

                  var model = nextEntry.Key;
                  var match = nextEntry.Value;


                  this.openDict.Remove(nextEntry.Key);

                  FindMatchFromNeighbors(model, match);

               }
            }
         }
      }

      /// <summary>
      /// Extends the pairing from a matched pair to the neighbors of the model vertex. A neighbor
      /// that is the pending guess's model gets the guess's next candidate. Otherwise candidates
      /// come from the compared vertex's neighborhood and are kept only if they share the label,
      /// have a similarity score for the neighbor and are not permanently assigned. A single
      /// candidate is taken directly. With several, the highest scored is taken and a guess is
      /// opened over all of them.
      /// </summary>
      private void FindMatchFromNeighbors(DorroroVertex model, DorroroVertex match)
      {
         if(model.Edges.Count > 0)
         {
            foreach(var entry in model.Edges)
            {
               var modelTarget = entry.Value.Target;

               // Skips neighbors fixed by AssignMatches or by a settled guess, and those already
               // paired in this round.
               if(!modelTarget.IsAssigned && modelTarget.GuessCount != this.currentGuessCount)
               {               
                  if(this.guess != null && this.guess.Model == modelTarget)
                  {
                     var newMatch = this.guess.FindNewMatch();

                     AssignMatchToModel(modelTarget, newMatch, this.tempAssignments);
                  }
                  
                  else
                  {
                    
                     var directMatches = GetDirectMatches(match, modelTarget);
                     if(directMatches.Count > 0)
                     {
                        int similarity;
                        var matchesList = directMatches.Where(p => p.Label == modelTarget.Label && p.Similarity.TryGetValue(modelTarget, out similarity) && !p.IsAssigned).ToList();
                        if(matchesList.Count > 1)
                        {
                           
                           var orderedMatches = matchesList.OrderByDescending(p => p.Similarity[modelTarget]);

                           var firstMatch = orderedMatches.First();

                           AssignMatchToModel(modelTarget, firstMatch, this.tempAssignments);

                           // Only the first ambiguous choice of a round opens a guess; later ones
                           // in the same round just take their best candidate.
                           CreateNewGuess(modelTarget, firstMatch, orderedMatches.ToList());
                        }
                        else if(matchesList.Count == 1)
                        {
                           var beatMatch = matchesList.FirstOrDefault();
                           AssignMatchToModel(modelTarget, beatMatch, this.tempAssignments);
                        }
                     }
                  }
               }
            }
         }
      }

      /// <summary>
      /// Opens a guess over the given ordered candidates unless one is already pending, and starts
      /// it at the guess's BestMatch.
      /// </summary>
      private void CreateNewGuess(DorroroVertex model, DorroroVertex match, List<DorroroVertex> orderedMatches)
      {
         if(!model.IsAssigned && !match.IsAssigned && !this.oneGuess)
         {
            var newGuess = new GuessState(model, match, orderedMatches);
            this.oneGuess = true;
            this.guess = newGuess;

            this.guess.CurrentMatch = this.guess.BestMatch;
         }
      }

      /// <summary>
      /// Scores the round that just ended, which ran with the guess's CurrentMatch, and returns
      /// whether a guess is still pending. The score is CalculateCost plus the number of
      /// candidate-bearing model vertices left unpaired. Example: cost 7 with 10 entries in
      /// possibleMatchesDict and 8 pairs gives 9, which becomes the best if the lowest so far was
      /// 11; a tie keeps the earlier candidate. Once no candidates remain available, the best one
      /// is fixed permanently and the minimum is reset for the next guess.
      /// </summary>
      private bool EvaluateAssignments()
      {
         var newGuess = false;
         if(this.guess != null)
         {
            newGuess = true;
            var calculatedAssignmentCost = CalculateCost(this.tempAssignments);

            // The raw cost and the count of unpaired model vertices are stored per candidate on
            // the guess.
            this.guess.GuessCosts[this.guess.CurrentMatch] = calculatedAssignmentCost ;

            calculatedAssignmentCost = calculatedAssignmentCost + this.possibleMatchesDict.Count - this.tempAssignments.Count;
            this.guess.GuessResults[this.guess.CurrentMatch] = this.possibleMatchesDict.Count - this.tempAssignments.Count;

            if(this.minAssignmentCost > calculatedAssignmentCost)
            {
               this.guess.BestMatch = this.guess.CurrentMatch;
               this.minAssignmentCost = calculatedAssignmentCost;  
            }

            if(this.guess.AvailableMatches.Count == 0)
            {
               this.assignments[this.guess.Model] = this.guess.BestMatch;
               this.guess.Model.IsAssigned = true;
               this.guess.BestMatch.IsAssigned = true;

               this.guess = null;
               newGuess = false;

               this.minAssignmentCost = int.MaxValue;
            }
         }

         return newGuess;
      }

      /// <summary>
      /// Propagates the anchors from AssignMatches before any guessing. For every pair, each
      /// unhandled neighbor of the model vertex is offered to AssignDirectMatches, and passes
      /// repeat until the number of pairs stops growing. New pairs go straight into assignments.
      /// </summary>
      private void FindDirectMatches()
      {
         var previousMatchCount = 0;

         this.openDict = new Dictionary<DorroroVertex, DorroroVertex>();

         while(this.assignments.Count > previousMatchCount)
         {
            previousMatchCount = this.assignments.Count;
            this.openDict = new Dictionary<DorroroVertex, DorroroVertex>();
            this.openDict = this.assignments.ToDictionary(p => p.Key, s => s.Value);

            while(this.openDict.Count > 0)
            {
               var nextEntry = this.openDict.First();
               this.openDict.Remove(nextEntry.Key);

               var model = nextEntry.Key;
               var match = nextEntry.Value;

               if(model.Edges.Count > 0)
               {
                  foreach(var edge in model.Edges)
                  {
                     var modelEdge = edge.Value;

                     if(modelEdge.Target.GuessCount != this.currentGuessCount)
                     {
                        AssignDirectMatches(modelEdge, match, this.currentGuessCount);
                     }
                  }
               }
            }
         }
      }

      /// <summary>
      /// Picks a partner for the model edge's target from the compared vertex's neighborhood. A
      /// single candidate is taken. Among several, a candidate qualifies only if it has exactly one
      /// edge that mirrors the model edge's ports, and the last qualifying one wins. No pair is
      /// made when nothing qualifies or either vertex is permanently assigned.
      /// </summary>
      private void AssignDirectMatches(DorroroEdge modelEdge, DorroroVertex match, int currentGuessCount)
      {
         var modelTarget = modelEdge.Target;
         var directMatches = this.GetDirectMatches(match, modelTarget);

         DorroroVertex matchTarget = null;

         if(directMatches.Count == 1)
         {
            matchTarget = directMatches.First();
         }
         else
         {
            foreach(var directMatch in directMatches)
            {
               if(IsDirectlyConnectedAndHasOneEdge(modelEdge, directMatch))
               {
                  matchTarget = directMatch;
               }
            }
         }

         if(
            matchTarget != null
         && matchTarget.Label == modelTarget.Label
            && !modelTarget.IsAssigned
            && !matchTarget.IsAssigned)
         {
            AssignMatchToModel(modelTarget, matchTarget, assignments);
         }
      }

      /// <summary>
      /// True when the candidate has a single edge whose port indices are those of the model edge
      /// swapped. Example: a model edge from port 1 to target port 2 matches a candidate whose only
      /// edge leaves port 2 towards port 1.
      /// </summary>
      private bool IsDirectlyConnectedAndHasOneEdge(DorroroEdge modelEdge, DorroroVertex directMatch)
      {
         if(directMatch.Edges.Count == 1)
         {
            var matchEdge = directMatch.Edges.ValueList.First();
            if( matchEdge.SourcePortIndex == modelEdge.TargetPortIndex &&
             matchEdge.TargetPortIndex == modelEdge.SourcePortIndex)
            {
               return true;
            }
         }

         return false;
      }

      /// <summary>
      /// Collects same-label vertices around the compared vertex that are not yet paired in this
      /// round: its first-level neighbors and, unless isStep7 is set, second-level vertices reached
      /// through them. A second-level vertex is offered only if its modules do not all match the
      /// intermediate neighbor's. Example: a neighbor with 2 modules scores 6 against a vertex
      /// sharing both, which is not below 6, so it is rejected; sharing one gives 3, which is
      /// accepted. A neighbor without modules offers no second-level vertices, since 0 is not below
      /// 0.
      /// </summary>
      private List<DorroroVertex> GetDirectMatches(DorroroVertex match, DorroroVertex modelTarget)
      {
         var directMatches = new List<DorroroVertex>();

         foreach(var neighbor in match.Neighbors)
         {
            if(neighbor.Key.GuessCount != this.currentGuessCount && neighbor.Key.Label == modelTarget.Label)
            {
               directMatches.Add(neighbor.Key);
            }

            // Subnode-directMatches
            if(this.isStep7) continue;

            foreach(var submatch in neighbor.Value)
            {
               if(submatch.GuessCount != this.currentGuessCount &&
                  submatch.Label == modelTarget.Label &&
                  this.CalcModuleSimilarity(neighbor.Key, submatch) < neighbor.Key.DeviceData.Device.Modules.Count * 3)
               {
                  directMatches.Add(submatch);
               }
            }
         }

         return directMatches;
      }

      /// <summary>
      /// Records a pair in the given dictionary and in openDict, and stamps both vertices with the
      /// current round so they are skipped for the rest of it. IsAssigned is left untouched, so
      /// such pairs are tentative and can change in a later round.
      /// </summary>
      private void AssignMatchToModel(DorroroVertex model, DorroroVertex match, Dictionary<DorroroVertex, DorroroVertex> currentAssignments)
      {
         if(!model.IsAssigned && !match.IsAssigned)
         {
            currentAssignments[model] = match;
            this.openDict[model] = match;
            model.GuessCount = this.currentGuessCount;
            match.GuessCount = this.currentGuessCount;
         }
      }


      /// <summary>
      /// Penalty score of a set of pairs, where lower is better. Per pair: 1 if edge counts differ.
      /// Unless isStep7, 3 per position where the module idents differ and 5 per module of count
      /// difference. Per model edge, when the compared vertex has edges: 1 if the neighbor is
      /// unpaired, 5 if no compared edge leads to the neighbor's partner, and 1 if none of those
      /// edges has matching source port labels. Example without modules: two model edges and one
      /// compared edge, with one neighbor matched and one unpaired, give 1 + 0 + 7 = 8.
      /// </summary>
      private int CalculateCost(Dictionary<DorroroVertex, DorroroVertex> assignments)
      {
         var cost = 0;

         foreach(var entry in assignments)
         {
            var model = entry.Key;
            var match = entry.Value;

            var modelModules = model.DeviceData.Device.Modules;
            var matchModules = match.DeviceData.Device.Modules;

            if(match.Edges.Count != model.Edges.Count)
            {
               ++cost;
            }

            if(!this.isStep7)
            {
               if(modelModules.Count != 0 && matchModules.Count != 0)
               {
                  for(var i = 0; i < modelModules.Count; i++)
                  {
                     // Modules are compared by list position, only up to the shorter list; the
                     // count difference is charged separately below.
                     if(i < matchModules.Count && modelModules[i].ModuleIdentNumber != matchModules[i].ModuleIdentNumber)
                     {
                        cost += 3;
                     }
                  }
               }

               // Penalty für Differenz der Modulanzahl beider Knoten.
               cost += Math.Abs(modelModules.Count - matchModules.Count) * 5;
            }

            if(model.Edges.Count > 0)
            {
               foreach(var modelEdge in model.Edges)
               {
                  // A compared vertex without edges adds nothing here; only the edge-count penalty
                  // above applies.
                  if(match.Edges.Count <= 0) continue;

                  var isTargetMatched = false;
                  var isEdgeMatched = false;

                  if(assignments.TryGetValue(modelEdge.Value.Target, out var tarString))
                  {
                     foreach(var matchEdge in match.Edges)
                     {
                        // sind die Targets gleich aber eventuell andere Kante.
                        if(matchEdge.Value.Target != tarString) continue;

                        isTargetMatched = true;

                        // sind sowohl Target als auch Kante identisch?
                        if(matchEdge.Value.CompareSourcePortLabels(modelEdge.Value))
                        {
                           isEdgeMatched = true;
                        }
                     }

                  }
                  else
                  {
                     ++cost;
                  } 

                  // Penalty kein Match für das Target.
                  if(!isTargetMatched)
                  {
                     cost += 5;
                  }

                  // Penalty kein Match für die Kante.
                  if(!isEdgeMatched)
                  {
                     ++cost;
                  }
               }
            }
         }

         return cost;
      }

      /// <summary>
      /// Scores every model vertex against every compared vertex that carries the same label.
      /// Labels with no compared vertices are skipped, so their model vertices get no candidate
      /// list.
      /// </summary>
      private void FindPossibleMatches()
      {
         foreach(var entry in this.modelVerticesDict)
         {
            var modelLabel = entry.Key;

            if(!this.comparableVerticesDict.TryGetValueBasedOnLabel(modelLabel, out var comparableVertices))
            {
               continue;
            }

            foreach(var model in entry.Value)
            {
               this.CompareModelWithMatches(model, entry.Value, comparableVertices.ToList());
            }
         }
      }

      /// <summary>
      /// Computes a similarity score for each candidate, where higher means closer, and stores it
      /// in both vertices' Similarity dictionaries. The score adds four parts: a port count term,
      /// the neighborhood similarity of the two vertices, the neighborhood similarity of neighbors
      /// reached over edges with the same port indices on both sides, and CalcModuleSimilarity.
      /// </summary>
      private void CompareModelWithMatches(DorroroVertex model, ObservableCollection<DorroroVertex> models, List<DorroroVertex> matches)
      {
         List<DorroroVertex> possibleMatches = new List<DorroroVertex>();
         var possibleMatchesCost = 0;
         var firstLvlNeighborCost = 0;
         var modelModuleSimilarity = 0;
         var portCountCost = 0;
         var differenceInModuleCount = 0;

         foreach(var match in matches)
         {
            portCountCost = 0;
            if(match.DeviceData.Device.PortList.Count() == model.DeviceData.Device.PortList.Count())
            {
               // This term counts only when port counts agree, so differenceInModuleCount, the
               // absolute port count difference, is zero here. Example: 4 ports each, with a
               // candidate of 6 neighbors and a model of 5, gives (4 - 0 - 1) * 2 = 6; fewer
               // neighbors on the candidate raise the score.
               var differenceInNeighbors = match.NeighborsCount - model.NeighborsCount;
               differenceInModuleCount = Math.Abs(model.DeviceData.Device.PortList.Count() - match.DeviceData.Device.PortList.Count());

               portCountCost = (model.DeviceData.Device.PortList.Count() - differenceInModuleCount - differenceInNeighbors) * 2;
            }

            firstLvlNeighborCost = this.CalcFirstLevelNeighborSimilarity(model, match);

            if(model.Edges.ValueList.Any())
            {
               foreach(var edge in model.Edges)
               {
                  // An edge with the same source and target port indices on the candidate links
                  // the two neighbors, and their own neighborhood similarity is added.
                  var commonEdge = match.Edges.ValueList.FirstOrDefault(p => edge.Value != null && p.SourcePortIndex == edge.Value.SourcePortIndex && p.TargetPortIndex == edge.Value.TargetPortIndex);
                  if(commonEdge != null)
                  {
                     firstLvlNeighborCost += this.CalcFirstLevelNeighborSimilarity(edge.Value.Target, commonEdge.Target);
                  }
               }
            }

            modelModuleSimilarity = this.CalcModuleSimilarity(model, match);

            possibleMatchesCost = firstLvlNeighborCost + modelModuleSimilarity + portCountCost;

            // The candidate list is looked up or created once per model, then each candidate is
            // appended to it.
            if(this.currentModel != model)
            {
               if(!this.possibleMatchesDict.TryGetValue(model, out possibleMatches))
               {

                  possibleMatches = new List<DorroroVertex>();
                  this.possibleMatchesDict[model] = possibleMatches;
               }
               this.currentModel = model;
            }

            match.Similarity[model] = possibleMatchesCost;
            model.Similarity[match] = possibleMatchesCost;

            possibleMatches.Add(match);
         }
      }

      /// <summary>
       /// Führt die Ordnung der möglichen Matches</summary>
      private void OrderSimilarity(IList<DorroroVertex> models, IList<DorroroVertex> matches)
      {
         // Each Similarity dictionary is rebuilt in descending score order. AssignMatches reads
         // its first two entries as the best two, which relies on the rebuilt dictionary
         // enumerating in insertion order.
         foreach(var model in models)
         {
            model.Similarity = model.Similarity.OrderByDescending(p => p.Value).ToDictionary(entry => entry.Key, entry => entry.Value);
         }

         foreach(var match in matches)
         {
            match.Similarity = match.Similarity.OrderByDescending(p => p.Value).ToDictionary(entry => entry.Key, entry => entry.Value);
         }
      }

      /// <summary>
      /// Fixes pairs that are clearly each other's best. For a same-label model and compared
      /// vertex, the top two scores on each side must differ by at least the penalty: 4 when the
      /// model has modules and 2 otherwise. Each vertex must also rank the other first. Example:
      /// top scores 12 and 9 differ by 3, which is unique without modules but not with them. A
      /// vertex with a single score always counts as unique. Such pairs get IsAssigned and stay
      /// fixed through all later rounds.
      /// </summary>
      private void AssignMatches(IList<DorroroVertex> models, IList<DorroroVertex> matches)
      {
         foreach(var model in models)
         {
            foreach(var match in matches)
            {
               var uniqueMatch = true;
               if(model.Label == match.Label)
               {
                  var penalty = model.DeviceData.Device.Modules.Count > 0 ? 4 : 2;
                  KeyValuePair<DorroroVertex, int> match1;
                  KeyValuePair<DorroroVertex, int> match2;


                  if(match.Similarity.Count > 1)
                  {
                     match1 = match.Similarity.ElementAt(0);
                     var value = match1.Value;
                     match2 = match.Similarity.ElementAt(1);

                     if(Math.Abs(value - match2.Value) < penalty)
                     {
                        uniqueMatch = false;
                     }
                  }

                  if(model.Similarity.Count > 1)
                  {
                     match1 = model.Similarity.ElementAt(0);
                     var value = match1.Value;
                     match2 = model.Similarity.ElementAt(1);

                     if(Math.Abs(value - match2.Value) < penalty)
                     {
                        uniqueMatch = false;
                     }
                  }

                  if(uniqueMatch && !model.IsAssigned && !match.IsAssigned && match.Similarity.Any() && model.Similarity.Any())
                  {
                     var firstMatch = match.Similarity.First();
                     var firstModel = model.Similarity.First();

                     if(firstMatch.Key == model && firstModel.Key == match)
                     {
                        this.assignments[model] = match;
                        model.IsAssigned = true;
                        match.IsAssigned = true;

                        model.GuessCount = this.currentGuessCount;
                        model.GuessCount = this.currentGuessCount;
                     }
                  }
               }
            }
         }
      }

      /// <summary>
      /// Module similarity, where higher means closer: 3 for each model module whose index exists
      /// on the candidate with the same ident. Example: indices 0 and 1 with idents A and B against
      /// A and C give 3. The result is 0 when isStep7 is set or either side has no modules.
      /// </summary>
      private int CalcModuleSimilarity(DorroroVertex model, DorroroVertex match)
      {
         var cost = 0;

         if(this.isStep7)
            return cost;

         var modelModules = model.DeviceData.Device.Modules;
         var matchModules = match.DeviceData.Device.Modules;

         if(modelModules.Count == 0 || matchModules.Count == 0)
            return cost;

         foreach(var module in modelModules)
         {
            var matchingModule = matchModules.FirstOrDefault(p => p.ModuleIndex == module.ModuleIndex);

            if(matchingModule != null && matchingModule.ModuleIdentNumber == module.ModuleIdentNumber)
            {
               cost += 3;
            }
         }

         return cost;
      }

      /// <summary>
      /// Greedily pairs the first-level neighbors. For each model neighbor, the not yet claimed
      /// candidate neighbor with the highest second-level similarity is chosen and claimed, and its
      /// score is added. On equal scores the earlier one is kept.
      /// </summary>
      private int CalcFirstLevelNeighborSimilarity(DorroroVertex model, DorroroVertex match)
      {
         var totalSimilarityCount = 0;
         var bestSimilarity = 0;
         var doubleMatchExclusionList = new List<DorroroVertex>();
         DorroroVertex matchingNeighbor = null;

         foreach(var modelNeigbour in model.Neighbors)
         {
            bestSimilarity = 0;
            foreach(var matchNeighbor in match.Neighbors)
            {
               if(doubleMatchExclusionList.Contains(matchNeighbor.Key))
               {
                  continue;
               }

               var similarity = this.CalcSecondLevelNeighborSimilarity(modelNeigbour.Key, modelNeigbour.Value, matchNeighbor.Key, matchNeighbor.Value);

               if(bestSimilarity < similarity)
               {
                  bestSimilarity = similarity;
                  matchingNeighbor = matchNeighbor.Key;
               }
            }

            if(matchingNeighbor != null)
            {
               totalSimilarityCount += bestSimilarity;
               doubleMatchExclusionList.Add(matchingNeighbor);
            }
         }

         return totalSimilarityCount;
      }

      /// <summary>
      /// Scores two neighbors: 1 if their labels agree, plus 1 for each pairing of their own
      /// neighbors with equal labels, where each vertex on the match side is counted once. A
      /// model-side vertex is not limited that way. Leaving out the label point, model [A] against
      /// match [A, A] gives 2, while [A, A] against [A] gives 1.
      /// </summary>
      private int CalcSecondLevelNeighborSimilarity(DorroroVertex firstModelNeigbor, List<DorroroVertex> secondModelNeigbors, DorroroVertex firstMatchNeigbor, List<DorroroVertex> secondMatchNeigbors)
      {
         var secondLvlNeighborSimilarity = 0;
         var doubleMatchExclusionList = new List<DorroroVertex>();

         if(firstModelNeigbor.Label == firstMatchNeigbor.Label)
         {
            secondLvlNeighborSimilarity++;
         }

         doubleMatchExclusionList.Clear();
         foreach(var mSecondNeighbor in secondModelNeigbors)
         {
            foreach(var mtSecondNeighbor in secondMatchNeigbors)
            {
               if(mSecondNeighbor.Label == mtSecondNeighbor.Label && !doubleMatchExclusionList.Contains(mtSecondNeighbor))
               {
                  doubleMatchExclusionList.Add(mtSecondNeighbor);
                  secondLvlNeighborSimilarity++;
               }
            }
         }

         return secondLvlNeighborSimilarity;
      }

      /// <summary>Sucht nach Nachbarn des aktuellen Knotens via BFS</summary>
      private void FindNeighbors(DorroroVertex root)
      {
         // Breadth-first walk of at most two levels from root. Each level-1 vertex becomes a key
         // of root.Neighbors with an empty list, and the vertices reached from it fill that list;
         // NeighborsCount counts both levels. Parent and NeighborLevelIndex are stored on the
         // vertices themselves and are overwritten by every walk.
         var queue = new List<DorroroVertex>();
         var visitedVertices = new List<DorroroVertex>();

         if(root != null)
         {
            DorroroVertex currentVertex = root;
            root.Parent = null;
            root.NeighborLevelIndex = 0;
            queue.Add(root);

            // The walk stops at the first queued vertex of level 2, so only edges of the root and
            // its direct neighbors are followed.
            while(queue.Count > 0 && queue.First().NeighborLevelIndex < 2)
            {
               currentVertex = queue.First();
               queue.Remove(currentVertex);
               visitedVertices.Add(currentVertex);

               if(currentVertex.Edges.Count > 0)
               {
                  foreach(var edge in currentVertex.Edges)
                  {
                     var currentEdge = edge.Value;
                     var source = currentEdge.Source;
                     var target = currentEdge.Target;

                     // A step back to the vertex it came from, or to a processed vertex, is
                     // skipped; a vertex can still be queued more than once before it is
                     // processed.
                     if(target == source.Parent || visitedVertices.Contains(target))
                        continue;

                     // A source whose DeviceID is int.MaxValue adds no neighbor entries, but the
                     // walk continues through it.
                     if(source.DeviceData.Device.DeviceID != int.MaxValue)
                     {
                        if(source.Parent != null)
                        {
                           // Füge key:source value:target der Nachbarliste hinzu.
                           if(root.Neighbors.TryGetValue(source, out var sourceNeighbors))
                           {
                              sourceNeighbors.Add(target);
                              root.NeighborsCount++;
                           }
                        }
                        else
                        {
                           root.Neighbors[target] = new List<DorroroVertex>();
                           root.NeighborsCount++;
                        }
                     }

                     target.NeighborLevelIndex = source.NeighborLevelIndex + 1;
                     target.Parent = source;
                     queue.Add(target);
                  }
               }

            }
         }
      }
      
      private void ClearVertices()
      {
         foreach(var modelVertex in this.modelVertices)
         {
            modelVertex.ClearComparison();
         }

         foreach(var comparisonVertex in this.comparableVertices)
         {
            comparisonVertex.ClearComparison();
         }
      }

      /// <summary>
      /// Erstellt Knoten aus allen gegebenen im Vergleich enthaltenen Knoten und
      /// weiß ihnen den passenden Zustand zu. 
      /// </summary>
      private void CreateComparisonVertices()
      {
         // A pair that passes CheckAssignment becomes one combined vertex in state Both, with its
         // modules compared. The compared vertex is flagged IsCreated so it gets no vertex of its
         // own. A model vertex without a partner, or one whose pair fails the check, becomes a
         // Real vertex. In the failing case the partner later becomes a separate Snapshot vertex.
         foreach(var modelVertex in this.modelVertices)
         {
            DorroroVertex tempVertex;
            if(this.assignments.TryGetValue(modelVertex, out var assignedVertex) && CheckAssignment(modelVertex, assignedVertex))
            {               
               tempVertex = GetBothVertex(modelVertex, assignedVertex, ComparisonDeviceEnum.Both);

               if(this.isStep7)
               {
                  this.CompareModulesStep7(tempVertex);
               }
               else
               {
                  this.CompareModules(tempVertex);
               }

               assignedVertex.IsCreated = true;               
            }
            else
            {
               tempVertex = GetModelVertex(modelVertex, ComparisonDeviceEnum.Real);
            }

            // Keys are the device objects; a Both vertex is keyed by the model's device.
            this.createdVertices.Add(tempVertex.DeviceData.Device, tempVertex);
         }


         // Every compared vertex not absorbed into a Both vertex appears as its own Snapshot
         // vertex.
         foreach(var comparableVertex in this.comparableVertices)
         {
            if(!comparableVertex.IsCreated)
            {
               var tempVertex = GetModelVertex(comparableVertex, ComparisonDeviceEnum.Snapshot);
               this.createdVertices.Add(tempVertex.DeviceData.Device, tempVertex);
            }
         }
      }

      private bool CheckAssignment(DorroroVertex model, DorroroVertex match)
      {
         // A pair is kept only if the port counts agree and, unless isStep7, the first modules
         // have the same ident when both devices have one.
         var equalAssignment = true;
         var modelDevice = model.DeviceData.Device;
         var matchDevice = match.DeviceData.Device;

         // Differenz der Port-Anzahl von 2 auf einander abzubildenden Geraeten
         if(model.DeviceData.Device.PortList.Count() != matchDevice.PortList.Count())
         {
            equalAssignment = false;
         }

         if(!this.isStep7)
         {
            var modelModule = modelDevice.Modules.FirstOrDefault();
            var comparableModule = matchDevice.Modules.FirstOrDefault();
            if(modelModule != null && comparableModule != null && modelModule.ModuleIdentNumber != comparableModule.ModuleIdentNumber)
            {
               equalAssignment = false;
            }
         }

         return equalAssignment;
      }

      /// <summary>
      /// Vergleicht die Module der Knoten eines erstellten Vergleichstopology-Vertex weisst den Zustand zu...
      /// </summary>
      /// <param name="realVertex">Der Vergleichstopology-Vertex mit den wahren Modellknoten.</param>
      private void CompareModules(DorroroVertex realVertex)
      {
         // Modules of both sides are aligned by ModuleIndex and compared position by position. A
         // count mismatch, or any differing ident, order number or software revision (when both IM
         // records exist), marks the combined vertex, and the first difference skips the remaining
         // checks.
         var realModules = realVertex.ModelVertex.DeviceData.Device.Modules.OrderBy(p => p.ModuleIndex).ToList();
         var assignedModules = realVertex.ComparisonVertex.DeviceData.Device.Modules.OrderBy(p => p.ModuleIndex).ToList();

         // Keine Unterscheidung in Module falls gar keine aktuellen Module vorhanden sind.
         realVertex.ComparisonVertex.DeviceData.AreModulesDifferent = false;

         if(realModules.Any() || assignedModules.Any())
         {
            if(realModules.Count != assignedModules.Count)
            {
               realVertex.DeviceData.AreModulesDifferent = true;
            }
            else
            {
               realVertex.DeviceData.AreModulesDifferent = false;

               for(var i = 0; i < realModules.Count; i++)
               {
                  if(realVertex.DeviceData.AreModulesDifferent)
                  {
                     continue;
                  }

                  var realModule = realModules[i];
                  var assignedModule = assignedModules[i];

                  if(realModule.ModuleIdentNumber != assignedModule.ModuleIdentNumber)
                  {
                     realVertex.DeviceData.AreModulesDifferent = true;
                  }

                  if(realModule.OrderNumber != assignedModule.OrderNumber)
                  {
                     realVertex.DeviceData.AreModulesDifferent = true;
                  }

                  if(realModule.IMRecord != null &&
                     assignedModule.IMRecord != null &&
                     realModule.IMRecord.SoftwareRevision != assignedModule.IMRecord.SoftwareRevision)
                  {
                     realVertex.DeviceData.AreModulesDifferent = true;
                  }
               }
            }
         }

         //sichert Zustand der Module für Anzeigezwecke.
         if(realVertex.DeviceData.AreModulesDifferent)
         {
            // The compared device is stored on the combined vertex only when modules differ.
            realVertex.DeviceData.ComparisonDevice = realVertex.ComparisonVertex.DeviceData.Device;
         }
      }

      /// <summary>
      /// Vergleicht die Module der S7-Knoten eines erstellten Vergleichstopology-Vertex und weisst den Zustand zu...
      /// </summary>
      /// <param name="realVertex">Der Vergleichstopology-Vertex mit den wahren Modellknoten.</param>
      private void CompareModulesStep7(DorroroVertex realVertex)
      {
         // AreModulesEmpty is set on the combined vertex when exactly one side has modules; it is
         // cleared on the compared vertex first.
         var realModules = realVertex.ModelVertex.DeviceData.Device.Modules.OrderBy(p => p.ModuleIndex).ToList();
         var assignedModules = realVertex.ComparisonVertex.DeviceData.Device.Modules.OrderBy(p => p.ModuleIndex).ToList();

         realVertex.ComparisonVertex.DeviceData.AreModulesEmpty = false;

         if(!realModules.Any() || !assignedModules.Any())
         {
            if(realModules.Any() || assignedModules.Any())
            {
               realVertex.DeviceData.AreModulesEmpty = true;
            }
         }
      }

      /// <summary>
      /// Gibt einen Vergleichsknoten zurück, der an den entsprechenden Topologieknoten gebunden ist.
      /// </summary>
      /// <param name="modelVertex">Der Knoten mit dem wahren Gerät zu welchem der Vergleichsknoten gebildet werden soll.</param>
      /// <param name="comparisonState">Der vorläufige Vergleichszustand des Vergleichsknotens.</param>
      /// <returns>Neuer Vergleichsknoten.</returns>
      private DorroroVertex GetModelVertex(DorroroVertex modelVertex, ComparisonDeviceEnum comparisonState)
      {
         // The new vertex shares the original's device and topology but has no comparison device.
         // A Snapshot vertex links back through ComparisonVertex and any other state through
         // ModelVertex; the edge stages use these links to find it again.
         var vertexData = modelVertex.DeviceData;
         var creationData = new DeviceData(vertexData.Device, null, vertexData.Topology, comparisonState);
         var comparisonVertex = new DorroroVertex(creationData);

         if(comparisonState == ComparisonDeviceEnum.Snapshot)
         {
            comparisonVertex.ComparisonVertex = modelVertex;
         }
         else
         {
            comparisonVertex.ModelVertex = modelVertex;
         }

         return comparisonVertex;
      }

      /// <summary>
      /// Gibt einen Vergleichsknoten zurück, der an die entsprechenden Topologieknoten gebunden ist.
      /// </summary>
      /// <param name="modelVertex">Wahrer Knoten als Modell.</param>
      /// <param name="assignedVertex">Reales zu vergleichendes Gerät.</param>
      /// <param name="comparisonState">Vergleichszustand des Tupels als Vergleichsknoten.</param>
      /// <returns>Neuer Vergleichstupelknoten.</returns>
      private DorroroVertex GetBothVertex(DorroroVertex modelVertex, DorroroVertex assignedVertex,
         ComparisonDeviceEnum comparisonState)
      {
         // The combined vertex carries both devices and the model's topology, and links back to
         // both originals.
         var modelVertexData = modelVertex.DeviceData;
         var comparableVertexData = assignedVertex.DeviceData;

         var data = new DeviceData(modelVertexData.Device, comparableVertexData.Device,
            modelVertexData.Topology, comparisonState);

         return new DorroroVertex(data)
         {
            ModelVertex = modelVertex,
            ComparisonVertex = assignedVertex
         };
      }

      /// <summary>
      /// Erstellt für jede Verbindung aus der Topologie des Modells eine entsprechende Verbindung zwischen den im this.createdVertices enthaltenen Knoten.
      /// </summary>
      private void CreateModelEdges()
      {
         // Finds the combined vertices for each connection's ends by their ModelVertex link and
         // connects the ports with the same numbers. A connection is dropped when an end has no
         // combined vertex, such as a submodule, or when a port number is missing from the
         // combined vertex's OrderedPortDict. Both directions are marked Real.
         foreach(var currentEdge in this.modelConnections)
         {
            var source = this.createdVertices.FirstOrDefault(p => p.Value.ModelVertex == currentEdge.Source).Value;
            var target = this.createdVertices.FirstOrDefault(p => p.Value.ModelVertex == currentEdge.Target).Value;

            if(source != null && target != null)
            {
               var sourcePortIndex = currentEdge.SourcePort.PortNumber;
               var targetPortIndex = currentEdge.TargetPort.PortNumber;
               if(source.DeviceData.OrderedPortDict.TryGetValue(sourcePortIndex, out var sourcePort) &&
                  target.DeviceData.OrderedPortDict.TryGetValue(targetPortIndex, out var targetPort))
               {
                  var newEdge = new DorroroEdge(source, sourcePort, target, targetPort, ComparisonDeviceEnum.Real);
                  newEdge.Original = currentEdge;
                  newEdge.ReversedEdge.ComparisonState = ComparisonDeviceEnum.Real;

                  this.createdEdges.Add(newEdge);
               }
            }
         }
      }

      private void CreateComparedEdges()
      {
         // Connects the compared topology's links the same way, through the ComparisonVertex link.
         // When CompareEdges finds an equivalent model edge, that edge and its reverse switch to
         // Both and the new edge is discarded; otherwise the new edge is added as Snapshot. This
         // relies on CreateModelEdges having run first.
         foreach(var currentEdge in this.comparableConnections)
         {
            var source = this.createdVertices.FirstOrDefault(p => p.Value.ComparisonVertex == currentEdge.Source).Value;
            var target = this.createdVertices.FirstOrDefault(p => p.Value.ComparisonVertex == currentEdge.Target).Value;

            if(source != null && target != null)
            {
               var sourcePortIndex = currentEdge.SourcePort.PortNumber;
               var targetPortIndex = currentEdge.TargetPort.PortNumber;

               if(source.DeviceData.OrderedPortDict.TryGetValue(sourcePortIndex, out var sourcePort) &&
                  target.DeviceData.OrderedPortDict.TryGetValue(targetPortIndex, out var targetPort))
               {
                  var edge = new DorroroEdge(source, sourcePort, target, targetPort, ComparisonDeviceEnum.Snapshot);
                  edge.Original = currentEdge;
                  edge.ReversedEdge.ComparisonState = ComparisonDeviceEnum.Snapshot;

                  var modelEdge = this.createdEdges.FirstOrDefault(p => p.CompareEdges(edge));

                  if(modelEdge != null)
                  {
                     modelEdge.ComparisonState = ComparisonDeviceEnum.Both;
                     modelEdge.ReversedEdge.ComparisonState = ComparisonDeviceEnum.Both;

                  }
                  else
                  {
                     this.createdEdges.Add(edge);
                  }
               }
            }
         }
      }

      private void CreateEdgeLists(DorroroGraph graph)
      {
         // Rebuilds each vertex's edge tree from scratch. Every edge is added to its source and
         // its reverse to its target, keyed by the running count 0, 1, 2 and so on, so each vertex
         // sees all its links as outgoing. The reverse edge also gets the original connection.
         foreach(var vertex in graph.Vertices)
         {
            vertex.Edges = new AATree<DorroroEdge>();
         }

         foreach(var edge in graph.Edges)
         {
            edge.Source.Edges.Add(edge.Source.Edges.Count, edge);
            var reversedEdge = edge.ReversedEdge;
            reversedEdge.Original = edge.Original;
            edge.Target.Edges.Add(edge.Target.Edges.Count, reversedEdge);
         }
      }

      private void MarkDifferences(DorroroGraph graph)
      {
         // Sets vertex difference states on the combined graph, skipping out-of-range vertices
         // after marking them NotInRange with a tooltip. A Both vertex is checked against its
         // criteria. With the Ports criterion, it is marked when a neighbor exists on one side
         // only, and that neighbor and its original become different devices; neighbors present on
         // both sides are checked against their criteria too. A vertex present on one side only
         // gets MissingDisconnectedDevice in the matching difference view.
         foreach(var targetVertex in graph.Vertices)
         {
            if(IsEvaluated(ComparisonCriteriaEnum.IpRange) && !IsDeviceInRange(targetVertex.DeviceData.Device))
            {
               targetVertex.DeviceData.DifferenceState = DifferenceStateEnum.NotInRange;
               targetVertex.DeviceData.ErrorText = string.Format(Resources.ToolTip_ComparisonModule_Styles_ComparisonDevice_NotInRange, this.FromIpAddress, this.ToIpAddress);
               continue;
            }
         
            ValidateConstraints(targetVertex);    
            
            if(targetVertex.DeviceData.ComparisonState == ComparisonDeviceEnum.Both)
            {
               if(targetVertex.Edges.Count <= 0)
               {
                  continue;
               }

               foreach(var edge in targetVertex.Edges)
               {
                  var dorroroVertex = edge.Value.Target;
                  var comp = dorroroVertex.DeviceData.ComparisonState;

                  if(IsEvaluated(ComparisonCriteriaEnum.IpRange) && !IsDeviceInRange(dorroroVertex.DeviceData.Device))
                  {
                     continue;
                  }

                  if(comp != ComparisonDeviceEnum.Both)
                  {
                     if(IsEvaluated(ComparisonCriteriaEnum.Ports))
                     {
                        SetDifferenceState(targetVertex, DifferenceStateEnum.ShowDifferences);
                        SetDifferenceState(dorroroVertex, DifferenceStateEnum.DifferentDevice);

                        if(comp == ComparisonDeviceEnum.Model)
                        {
                           SetDifferenceState(dorroroVertex.ModelVertex, DifferenceStateEnum.DifferentDevice);
                        }

                        if(comp == ComparisonDeviceEnum.Snapshot)
                        {
                           SetDifferenceState(dorroroVertex.ComparisonVertex, DifferenceStateEnum.DifferentDevice);
                        }
                     }
                  }
                  else
                  {
                     ValidateConstraints(dorroroVertex);
                  }
               }
            }
            else
            {
               var comp = targetVertex.DeviceData.ComparisonState;
               SetDifferenceState(targetVertex, DifferenceStateEnum.ShowDifferences);

               if(comp == ComparisonDeviceEnum.Model)
               {
                  SetDifferenceState(targetVertex.ModelVertex, DifferenceStateEnum.DifferentDevice);
                  targetVertex.DeviceData.ViewDetails |= ViewDetails.Differences1;
                  targetVertex.DeviceData.DifferenceType |= DifferenceTypeEnum.MissingDisconnectedDevice;
               }

               if(comp == ComparisonDeviceEnum.Snapshot)
               {
                  SetDifferenceState(targetVertex.ComparisonVertex, DifferenceStateEnum.DifferentDevice);
                  targetVertex.DeviceData.ViewDetails |= ViewDetails.Differences2;
                  targetVertex.DeviceData.DifferenceType |= DifferenceTypeEnum.MissingDisconnectedDevice;
               }
            }
         }
      }

      private void ValidateConstraints(DorroroVertex targetVertex)
      {
         // Compares the two devices behind a Both vertex for each enabled criterion and records
         // each mismatch through SetDifferences; vertices lacking either link are left alone.
         // Names and firmware compare case-insensitively. Firmware and order numbers also accept a
         // prefix match, and order numbers accept '*' on either side. IP addresses must be equal
         // under invariant-culture comparison.
         if(targetVertex.ModelVertex == null || targetVertex.ComparisonVertex == null)
         {
            return;
         }

         var modelDevice = targetVertex.ModelVertex.DeviceData.Device;
         var comparableDevice = targetVertex.ComparisonVertex.DeviceData.Device;

         if(IsEvaluated(ComparisonCriteriaEnum.Name))
         {
            if(!EqualsLowerCase(modelDevice.NameOfStation, comparableDevice.NameOfStation))
            {
               SetDifferences(targetVertex, DifferenceTypeEnum.DifferentName);
            }
         }

         if(IsEvaluated(ComparisonCriteriaEnum.OrderNumber))
         {
            // Example: 'ab*d' against 'ABCD' passes the wildcard test. 'abc' against 'abcd' fails
            // it on length but passes the prefix test, so no difference is recorded.
            if(!CompareOrderNumbers(modelDevice.IMRecord.OrderID, comparableDevice.IMRecord.OrderID))
            {
               if(!EqualsStart(modelDevice.IMRecord.OrderID, comparableDevice.IMRecord.OrderID))
               {
                  SetDifferences(targetVertex, DifferenceTypeEnum.DifferentOrderNumber);
               }
            }
         }

         if(IsEvaluated(ComparisonCriteriaEnum.IpAddress))
         {
            if(!modelDevice.IPAddress.Equals(comparableDevice.IPAddress, StringComparison.InvariantCulture))
            {
               SetDifferences(targetVertex, DifferenceTypeEnum.DifferentIpAddress);
            }
         }

         if(IsEvaluated(ComparisonCriteriaEnum.FwVersion))
         {
            if(!EqualsLowerCase(modelDevice.IMRecord.SoftwareRevision, comparableDevice.IMRecord.SoftwareRevision))
            {
               if(!EqualsStart(modelDevice.IMRecord.SoftwareRevision, comparableDevice.IMRecord.SoftwareRevision))
               {
                  SetDifferences(targetVertex, DifferenceTypeEnum.DifferentFwVersion);
               }
            }
         }

         if(IsEvaluated(ComparisonCriteriaEnum.Modules))
         {
            if(targetVertex.DeviceData.AreModulesDifferent)
            {
               SetDifferences(targetVertex, DifferenceTypeEnum.DifferentModules);
            }
         }
      }

      private void FixDevice(IDevice device)
      {
         // Copies the IM record of the device's first module onto the device, if it has any
         // modules.
         var module = device.Modules.FirstOrDefault();

         if(module != null)
         {
            device.IMRecord = module.IMRecord;
         }
      }

      private bool EqualsStart(string softwareRevision1, string softwareRevision2)
      {
         // Two empty values count as equal and one empty value as different. Otherwise the shorter
         // value must be a case-insensitive prefix of the longer. Example: 'V2.1' and 'v2.1.3' are
         // equal here.
         var result = string.IsNullOrEmpty(softwareRevision1) && string.IsNullOrEmpty(softwareRevision2);
         if(!string.IsNullOrEmpty(softwareRevision1) && !string.IsNullOrEmpty(softwareRevision2))
         {
            result = softwareRevision1.Length >= softwareRevision2.Length ?
               softwareRevision1.ToLowerInvariant().StartsWith(softwareRevision2.ToLowerInvariant()) :
               softwareRevision2.ToLowerInvariant().StartsWith(softwareRevision1.ToLowerInvariant());
         }

         return result;
      }

      private void SetDifferences(DorroroVertex targetVertex, DifferenceTypeEnum difference)
      {
         // Both ModelVertex and ComparisonVertex must be set. Difference types accumulate as
         // flags, while the states are overwritten.
         targetVertex.DeviceData.DifferenceState = DifferenceStateEnum.ShowDifferences;
         targetVertex.DeviceData.DifferenceType |= difference;
                      
         targetVertex.ModelVertex.DeviceData.DifferenceState = DifferenceStateEnum.DifferentDevice;
         targetVertex.ComparisonVertex.DeviceData.DifferenceState = DifferenceStateEnum.DifferentDevice;
      }

      /// <summary>
      /// Second pass over the combined graph for connection differences, run only with the Ports
      /// criterion, over each edge not present on both sides. Between two Both vertices, other
      /// edges to the same target on a different port mark that target as DifferentConnection;
      /// otherwise a partner check follows. An edge with a one-sided end marks both ends and flags
      /// the one-sided ends as MissingDevice. It also marks the originals on the edge's side and
      /// then runs the partner check.
      /// </summary>
      public void CompareAllPorts(DorroroGraph graph)
      {
         if(!IsEvaluated(ComparisonCriteriaEnum.Ports))
         {
            return;
         }

         foreach(var dorroroVertex in graph.Vertices)
         {
            // Out-of-range vertices are marked again and their edges skipped.
            if(IsEvaluated(ComparisonCriteriaEnum.IpRange) && !IsDeviceInRange(dorroroVertex.DeviceData.Device))
            {
               dorroroVertex.DeviceData.DifferenceState = DifferenceStateEnum.NotInRange;
               dorroroVertex.DeviceData.ErrorText = string.Format(Resources.ToolTip_ComparisonModule_Styles_ComparisonDevice_NotInRange, this.FromIpAddress, this.ToIpAddress);
               continue;
            }

            foreach(var edge in dorroroVertex.Edges.ValueList)
            {
               if(edge.ComparisonState == ComparisonDeviceEnum.Both)
               {
                  continue;
               }
               
               if(edge.Target.DeviceData.ComparisonState == ComparisonDeviceEnum.Both &&
                  edge.Source.DeviceData.ComparisonState == ComparisonDeviceEnum.Both)
               {
                  var similarEdges = dorroroVertex.Edges.ValueList.Where(
                     p => p != edge &&
                        p.TargetPort != edge.TargetPort &&
                        p.Target == edge.Target).ToList();

                  if(similarEdges.Any())
                  {
                     // All these edges end at the same Both vertex, so that target carries both
                     // links that SetDifferences needs.
                     similarEdges.ForEach(p => SetDifferences(p.Target, DifferenceTypeEnum.DifferentConnection));
                     continue;
                  }
                  
                  DetectDifferentPartner(dorroroVertex, edge);
               }
               else
               {
                  SetDifferenceState(edge.Target, DifferenceStateEnum.ShowDifferences);
                  SetDifferenceState(edge.Source, DifferenceStateEnum.ShowDifferences);
                  if(edge.Target.DeviceData.ComparisonState != ComparisonDeviceEnum.Both)
                  {
                     edge.Target.DeviceData.DifferenceType |= DifferenceTypeEnum.MissingDevice;
                  }
                  if(edge.Source.DeviceData.ComparisonState != ComparisonDeviceEnum.Both)
                  {
                     edge.Source.DeviceData.DifferenceType |= DifferenceTypeEnum.MissingDevice;
                  }

                  if(edge.ComparisonState == ComparisonDeviceEnum.Model)
                  {
                     SetDifferenceState(edge.Target.ModelVertex, DifferenceStateEnum.DifferentDevice);
                     SetDifferenceState(edge.Source.ModelVertex, DifferenceStateEnum.DifferentDevice);
                  }

                  if(edge.ComparisonState == ComparisonDeviceEnum.Snapshot)
                  {
                     SetDifferenceState(edge.Target.ComparisonVertex, DifferenceStateEnum.DifferentDevice);
                     SetDifferenceState(edge.Source.ComparisonVertex, DifferenceStateEnum.DifferentDevice);
                  }

                  DetectDifferentPartner(dorroroVertex, edge);
               }
            }
         }
      }

      private void SetDifferenceState(DorroroVertex vertex, DifferenceStateEnum state)
      {
         // The range check takes precedence: an out-of-range vertex is marked NotInRange whatever
         // state is requested.
         if(IsEvaluated(ComparisonCriteriaEnum.IpRange) && !IsDeviceInRange(vertex.DeviceData.Device))
         {
            vertex.DeviceData.DifferenceState = DifferenceStateEnum.NotInRange;
            vertex.DeviceData.ErrorText = string.Format(Resources.ToolTip_ComparisonModule_Styles_ComparisonDevice_NotInRange, this.FromIpAddress, this.ToIpAddress);
         }
         else
         {
            vertex.DeviceData.DifferenceState = state;
         }
      }

      private void DetectDifferentPartner(DorroroVertex vertex, DorroroEdge edge)
      {
         // Acts only when the vertex has exactly one edge to that target. The edge's source gets
         // DifferentPartner, plus DifferentPartner1 for Model edges or DifferentPartner2 for
         // Snapshot edges, and its existing originals become different devices. States are written
         // directly here, without the range check of SetDifferenceState.
         if(vertex.Edges.ValueList.Where(p => p.Target == edge.Target).ToList().Count == 1)
         {
            edge.Source.DeviceData.DifferenceState = DifferenceStateEnum.ShowDifferences;
            edge.Source.DeviceData.DifferenceType |= DifferenceTypeEnum.DifferentPartner;

            if(edge.ComparisonState == ComparisonDeviceEnum.Model)
            {
               if(edge.Source.ModelVertex != null)
               {
                  edge.Source.ModelVertex.DeviceData.DifferenceState = DifferenceStateEnum.DifferentDevice;
               }

               if(edge.Source.ComparisonVertex != null)
               {
                  edge.Source.ComparisonVertex.DeviceData.DifferenceState = DifferenceStateEnum.DifferentDevice;
               }

               edge.Source.DeviceData.DifferenceType |= DifferenceTypeEnum.DifferentPartner1;
            }

            if(edge.ComparisonState == ComparisonDeviceEnum.Snapshot)
            {
               if(edge.Source.ComparisonVertex != null)
               {
                  edge.Source.ComparisonVertex.DeviceData.DifferenceState = DifferenceStateEnum.DifferentDevice;
               }

               if(edge.Source.ModelVertex != null)
               {
                  edge.Source.ModelVertex.DeviceData.DifferenceState = DifferenceStateEnum.DifferentDevice;
               }

               edge.Source.DeviceData.DifferenceType |= DifferenceTypeEnum.DifferentPartner2;
            }
         }
      }

      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }

      protected virtual void Dispose(bool disposing)
      {
         // The internal lists and dictionaries are emptied, while the caller's collections are
         // only dereferenced, not cleared; the Worker is left as it is.
         if(disposing)
         {
            this.guess = null;
            this.comparisonTopology = null;
            this.currentModel = null;
            this.createdVertices?.Clear();
            this.createdEdges?.Clear();
            this.tempAssignments?.Clear();
            this.openDict?.Clear();
            this.assignments?.Clear();
            this.possibleMatchesDict?.Clear();
            this.modelVertices?.Clear();
            this.comparableVertices?.Clear();
            this.differentPorts?.Clear();
            this.modelVerticesDict = null;
            this.comparableVerticesDict = null;
            this.modelConnections = null;
            this.comparableConnections = null;            
         }
      }

      /// <summary>
      /// Diese Methode setzt die Konfiguration des Vergleiches.
      /// </summary>
      /// <param name="criteria">Welche Kriterien für den Vergleich herangezogen werden sollen.</param>
      /// <param name="fromIpAddress">Die erste zu vergleichende IP-Adresse.</param>
      /// <param name="toIpAddress">Die letzte zu vergleichende IP-Adresse.</param>
      public void SetConfiguration(ComparisonCriteriaEnum criteria, IPAddress fromIpAddress, IPAddress toIpAddress)
      {
         this.Criteria = criteria;

         // The bounds are stored so that To is the address that IsIpAddressEqualOrHigher reports
         // as equal or higher; otherwise the two are swapped.
         if(toIpAddress.IsIpAddressEqualOrHigher(fromIpAddress))
         {
            this.FromIpAddress = fromIpAddress;
            this.ToIpAddress = toIpAddress;
         }
         else
         {
            this.FromIpAddress = toIpAddress;
            this.ToIpAddress = fromIpAddress;
         }
      }

      private bool IsEvaluated(ComparisonCriteriaEnum criterium)
      {
         return this.Criteria.HasFlag(criterium);
      }

      private bool IsDeviceInRange(IDevice device)
      {
         // A device counts as in range when any of its interfaces has a parsable address within
         // the bounds. A device without interfaces, or with only unparsable addresses, counts as
         // out of range.
         return device.Interfaces.Any(p => IsIpAddressInRange(p.IpAddress));
      }

      private bool IsIpAddressInRange(string ipAddress)
      {
         var inRange = false;
         if(IPAddress.TryParse(ipAddress, out var ipAddressParsed))
         {
            inRange = ipAddressParsed.IsInRange(this.FromIpAddress, this.ToIpAddress);
         }

         return inRange;
      }

      private bool EqualsLowerCase(string first, string second)
      {
         // Case-insensitive equality where null and empty count as the same; exactly one empty
         // value makes the strings different.
         var result = string.IsNullOrEmpty(first) && string.IsNullOrEmpty(second);
         if(!string.IsNullOrEmpty(first) && !string.IsNullOrEmpty(second))
         {
            var lowerFirst = first.ToLowerInvariant();
            var lowerSecond = second.ToLowerInvariant();
            result = lowerFirst.Equals(lowerSecond, StringComparison.InvariantCulture);
         }

         return result;
      }

      private bool CompareOrderNumbers(string orderNumber1, string orderNumber2)
      {
         // Null becomes empty and both values are lowercased. The lengths must then be equal, and
         // '*' on either side matches any character at that position.
         var orderNo1 = (orderNumber1 ?? string.Empty).ToLowerInvariant();
         var orderNo2 = (orderNumber2 ?? string.Empty).ToLowerInvariant();

         if(orderNo1.Length != orderNo2.Length)
         {
            return false;
         }

         for(var i = 0; i < orderNo1.Length; i++)
         {
            if(orderNo1[i] != '*' && orderNo2[i] != '*' && orderNo1[i] != orderNo2[i])
            {
               return false;
            }
         }

         return true;
      }
      #endregion

      /// <summary>
      /// Signature of Callback, which receives the combined view model after a successful run.
      /// </summary>
      public delegate void ComparisonDelegate(TopologyViewModel comparisonTopology);
   }
}
