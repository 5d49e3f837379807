/*
 * Compares two topologies, given as files or as objects, and returns a Result whose value says
 * whether they match. The path overload deserializes both files and hands them to the object
 * overload. The object overload refuses to start while another comparison is running, then builds
 * view models for both topologies and passes their possible matches and original connections to a
 * fresh helper from the factory. The helper reports back through a callback. The callback sets the
 * outcome and completes a TaskCompletionSource that the method awaits. PostProcessTopology
 * collects the differences from the graph the helper returns.
 */
using Dorroro.Common.Interfaces;
using Dorroro.Common.Logging;
using Dorroro.Domain;
using Dorroro.Domain.Api.Comparison;
using Dorroro.Gui.Modules.ComparisonModule.Properties;
using Dorroro.TopologyControl;
using Dorroro.TopologyControl.Comparison;
using Velteza.Common.Base;
using Velteza.Common.Interfaces;
using Velteza.Scanner.Domain.Interfaces;
using System;
using System.Linq;
using System.Threading.Tasks;
using Dorroro.TopologyControl.ViewModels;
using Dorroro.TopologyControl.Enums;
using System.Collections.Generic;
using Dorroro.TopologyControl.DeviceEncapsulations;

namespace Dorroro.Gui.Modules.ComparisonModule.ComparisonManagement
{
    public class TopologyComparisonManager : ITopologyComparisonManager
    {
        private readonly IOptionsManagerV2 optionsManager;
        private readonly ITopologyAdvancedComparisonFactory topologyAdvancedComparisonFactory;
        /// <summary>
        /// Set for the whole comparison and cleared in finally, so a call made while another is
        /// still awaiting its callback gets a failed Result instead of starting.
        /// </summary>
        private bool comparisonInProgress;

        public TopologyComparisonManager(IOptionsManagerV2 optionsManager, ITopologyAdvancedComparisonFactory topologyAdvancedComparisonFactory)
        {
            this.optionsManager = optionsManager;
            this.topologyAdvancedComparisonFactory = topologyAdvancedComparisonFactory;
        }

        public async Task<Result<bool>> CompareTopologies(string firstTopoFilePath,
                                                    string secondTopoFilePath, IComparisonConfiguration configuration)
        {
            Topology firstTopo;
            Topology secondTopo;

            // A failure to read either file is logged and returned as a failed Result rather than
            // thrown. Here the whole exception is formatted into the message, not just its
            // Message.
            try
            {
                firstTopo = Topology.Deserialize(firstTopoFilePath);
                secondTopo = Topology.Deserialize(secondTopoFilePath);
            }
            catch (Exception e)
            {
                DorroroLogger.LogException(e);
                return Result.Fail<bool>(string.Format(Resources.Error_ComparisonModule_Comparisonmanagement_TopologyComparisonmanager_ComparisonFailwdWithException, e));
            }

            return await CompareTopologies(firstTopo, secondTopo, configuration)
                .ConfigureAwait(false);
        }

        public async Task<Result<bool>> CompareTopologies(Topology topoA, Topology topoB, IComparisonConfiguration configuration)
        {
            // Null topologies throw, unlike load or comparison errors, which come back as failed
            // Results.
            if (topoA == null)
            {
                throw new ArgumentNullException(nameof(topoA));
            }

            if (topoB == null)
            {
                throw new ArgumentNullException(nameof(topoB));
            }

            if (comparisonInProgress)
            {
                return Result.Fail<bool>(Resources.Error_ComparisonModule_Comparisonmanagement_TopologyComparisonmanager_AnotherComparisonInProgress);
            }

            // A new helper is created on each call; the callback below is what clears and disposes
            // it.
            TopologyAdvancedComparison advancedComparisonHelper = topologyAdvancedComparisonFactory.Create();
            bool areEqual = true;

            try
            {
                comparisonInProgress = true;
                // The full comparison runs only when both sides have at least one device and at
                // least one scanner port in total. If both sides have no devices, the result is
                // equal. Any other case is unequal: for example, A has 2 devices with 0 ports and
                // B has 1 device with 3 ports, so the final else sets false.
                if (topoA.Devices.Any() && topoB.Devices.Any() && topoA.Devices.Sum(d => d.ScannerPorts.Count()) > 0 && topoB.Devices.Sum(d => d.ScannerPorts.Count()) > 0)
                {

                    TopologyViewModel topologyA = new TopologyViewModel(topoA, optionsManager);
                    TopologyViewModel topologyB = new TopologyViewModel(topoB, optionsManager);

                    bool mixTypes = false;

                    var taskSource = new TaskCompletionSource<bool>();
                    advancedComparisonHelper.Callback = (topology) =>
                    {
                        var differences = PostProcessTopology(topology);
                        // The result is true only if every reported difference has state
                        // NotInRange (a device outside the compared IP range); an empty list also
                        // gives true.
                        areEqual = !differences.Any(d => d.DifferenceState != DifferenceStateEnum.NotInRange);

                        var result = differences.Select(d => $"{d.Device.NameOfStation} : {d.DifferenceType} : {d.DifferenceState}").ToList();

                        // areEqual is assigned before the task completes, so the awaiting code
                        // reads the final value.
                        taskSource.SetResult(true);

                        advancedComparisonHelper.ClearDifferentPorts();
                        // The callback is replaced with a no-op before disposal, so a later
                        // invocation cannot call SetResult on the already completed source, which
                        // would throw.
                        advancedComparisonHelper.Callback = (_) => { };
                        advancedComparisonHelper.Dispose();
                    };

                    // The criteria and IP range must be set before CreateTopologyWithChanges so
                    // they apply to this run. configuration is dereferenced here and must not be
                    // null.
                    advancedComparisonHelper.SetConfiguration(configuration.Criteria, configuration.DevicesFromIpAddress, configuration.DevicesToIpAddress);
                    advancedComparisonHelper.CreateTopologyWithChanges(topologyA.PossibleMatches, topologyA.OriginalConnections, topologyB.PossibleMatches, topologyB.OriginalConnections, mixTypes);

                    // Resumes only when the helper invokes the callback; until then the
                    // in-progress flag stays set.
                    await taskSource.Task
                                    .ConfigureAwait(false);
                }
                else if (!topoA.Devices.Any() && !topoB.Devices.Any())
                {
                    areEqual = true;
                }
                else
                {
                    areEqual = false;
                }
            }
            catch (Exception e)
            {
                // Errors from building the view models, from the helper or from the await are
                // logged and reported with the exception message only.
                DorroroLogger.LogException(e);
                return Result.Fail<bool>(string.Format(Resources.Error_ComparisonModule_Comparisonmanagement_TopologyComparisonmanager_ComparisonFailwdWithException, e.Message));
            }
            finally
            {
                comparisonInProgress = false;
            }

            return Result.Ok(areEqual);
        }

        /// <summary>
        /// Collects vertices whose DeviceData is not Identical, plus vertices that have any port
        /// marked different. A vertex in both sets, such as a changed device that also has a
        /// differing port, appears twice in the returned list, because Distinct is applied only to
        /// the logging loop.
        /// </summary>
        private IList<DeviceData> PostProcessTopology(TopologyViewModel topology)
        {
            var vertices = topology.Graph.Vertices.Where(v => v.DeviceData?.DifferenceState != Dorroro.TopologyControl.Enums.DifferenceStateEnum.Identical).ToList();
            var verticesPorts = topology.Graph.Vertices.Where(v => v.DeviceData.PortDataDict.Values.Any(p => p.IsDifferent)).ToList();

            vertices.AddRange(verticesPorts);

            foreach (var v in vertices.Distinct())
            {
                DorroroLogger.Debug("Name of station with difference: " + v.DeviceData?.Device.NameOfStation);
            }

            return vertices.Select(v => v.DeviceData).ToList();
        }
    }
}
