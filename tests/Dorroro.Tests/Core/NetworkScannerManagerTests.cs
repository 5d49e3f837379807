using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Dorroro.Core;
using Dorroro.Core.Gsdml;
using Dorroro.Domain;
using Dorroro.Scanner;
using Dorroro.Scanner.Infrastructure;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;
using Velteza.Services.Localization;
using Velteza.Services.Options;
using Dorroro.Tests.Scanner;
using Xunit;

namespace Dorroro.Tests.Core
{
    /// <summary>
    /// The scan job as DorroroCore joins it: NetworkScannerManager runs the scanner on the adapter
    /// of the network core (NetworkAdaptersManager) and hands its topology to TopologyManager, on
    /// the stand-in network of Data/Scanner/standin-network.xml.
    /// </summary>
    [Collection("StandInNetwork")]
    public class NetworkScannerManagerTests
    {
        static NetworkScannerManagerTests()
        {
            Environment.SetEnvironmentVariable("DORRORO_STANDIN_NETWORK", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Scanner", "standin-network.xml"));
        }

        [Fact]
        public void ScanCycleFindsTheThreeDevicesAndTheTopologyConnectsThem()
        {
            var core = new NetworkCoreManager(null, null);
            var adapters = new NetworkAdaptersManager(core);
            adapters.SelectAdapter(adapters.AvailableAdapters.Single());
            var topologyManager = new TopologyManager(new GsdmlManager(LanguageManager.Instance));
            // Built and connected on its dispatcher's thread, as the program's window thread does
            // (out of the test's synchronization context, which would wait for the receive loop).
            var manager = CreateOnDispatcherThread(() =>
            {
                var created = new NetworkScannerManager(adapters, topologyManager, new OptionsManager(Path.GetTempPath()));
                created.Init();
                return created;
            });
            var states = new List<DorroroState>();
            manager.StatusChanged += (s, e) => { lock (states) states.Add(e.State); };
            // Beneath Mono's dispatcher, whose BeginInvoke/Invoke without a priority throw or are
            // missing: what the scanner gives it during a cycle (DataManager.AddDevice,
            // ChangePorts) is done here, before the cycle's end takes it into the topology.
            manager.IdlePreprocessing += (s, e) =>
            {
                var dataManager = manager.Scanner.DataManager;
                foreach (var read in dataManager.PdRealDataDict)
                {
                    read.Key.ChangePorts(new List<IScannerPort>(), read.Value);
                }

                dataManager.Topology.AddDevices(dataManager.Devices);
            };

            Assert.Same(manager.Scanner.DataManager.Topology, topologyManager.OnlineTopology);

            // The phases of a cycle up to its topology (their settings are read through the
            // dispatcher, so the steps run one by one, as ScannerJobsTests runs them).
            var scanner = manager.Scanner;
            var processors = scanner.Processors;
            ScannerJobsTests.RunAndWait(processors.DcpProcessor, scanner.IdentifyDevices);
            CommunicationFilter devices = d => !d.InterfaceRole.IsHandledLikeController();
            ScannerJobsTests.RunAndWait(processors.EpmProcessor, () => processors.EpmProcessor.SendLookupRequests(devices));
            ScannerJobsTests.RunAndWait(processors.ReadImplicitProcessor, () => processors.ReadImplicitProcessor.SendReadImplicitRequests(devices, 0xF821, true, true));
            ScannerJobsTests.RunAndWait(processors.ReadImplicitProcessor, () => processors.ReadImplicitProcessor.SendReadImplicitRequests(devices, 0xF841, true, false));
            using (var updated = new ManualResetEventSlim())
            {
                manager.DevicesUpdate += (s, e) => updated.Set();
                // What the idle phase reports at the cycle's end.
                scanner.SetScannerStatus(ScannerState.Idle);
                Assert.True(updated.Wait(20000), "the cycle's end was not reported");
            }

            var topology = topologyManager.OnlineTopology;
            Assert.True(manager.IsTopologyReady && manager.IsScanFinished);
            Assert.Equal(new[] { "02:1b:1b:10:00:01", "02:1b:1b:30:00:01", "02:1b:1b:40:00:01" },
                topology.DeviceCollection.Select(d => d.ChassisId.ToLowerInvariant()).Where(m => m.StartsWith("02:1b")).OrderBy(m => m));
            var links = topology.Connections.Select(c => string.Join(" - ", new[] { c.DeviceA.ChassisId.ToLowerInvariant() + " " + c.PortA.PortID, c.DeviceB.ChassisId.ToLowerInvariant() + " " + c.PortB.PortID }.OrderBy(t => t))).ToList();
            // The controller's own ports come from the phase that identifies controllers, which does
            // not run here: the link between the two IO devices is the one both sides report.
            Assert.Contains("02:1b:1b:30:00:01 port-002 - 02:1b:1b:40:00:01 port-001", links);
            lock (states)
            {
                Assert.Equal(new[] { DorroroState.IdentifyDevices, DorroroState.Idle }, states.Distinct().ToArray());
            }
        }

        internal static NetworkScannerManager CreateOnDispatcherThread(Func<NetworkScannerManager> create)
        {
            NetworkScannerManager manager = null;
            Exception error = null;
            using (var created = new ManualResetEventSlim())
            {
                var thread = new Thread(() =>
                {
                    try
                    {
                        manager = create();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }

                    created.Set();
                    Dispatcher.Run();
                });
                thread.IsBackground = true;
                thread.Start();
                created.Wait();
            }

            Assert.Null(error);
            return manager;
        }
    }
}
