using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;

using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Dorroro.Domain.Api.Comparison;
using Dorroro.Domain.Enums;
using Dorroro.Gui.Modules.ComparisonModule.ComparisonManagement;
using Dorroro.Interop.Abstract;
using Dorroro.IoCheckerApplication.IoTestManagers;
using Dorroro.Utilities;

using ModulesInterop;

using Prism.Events;
using Prism.Ioc;

using Velteza.Services.Options;

namespace InteropExample
{
    /// <summary>
    /// The host's part of Dorroro's APIs for other programs: a scan through IDorroroInterop on the
    /// network that DORRORO_STANDIN_NETWORK names, a comparison of two topology snapshots through
    /// the comparison API, and the IO-test API's station checks on the devices found.
    /// Usage: InteropExample.exe firstSnapshot.xml secondSnapshot.xml [scanSeconds]
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("Usage: InteropExample.exe firstSnapshot.xml secondSnapshot.xml [scanSeconds]");
                return 1;
            }

            IList<IDevice> devices = Scan(args.Length > 2 ? int.Parse(args[2]) : 10) ?? Topology.Deserialize(args[0]).DeviceCollection;

            var comparisonManager = new TopologyComparisonManager(new OptionsManager(DorroroPath.AppDataSubDirectory), new Dorroro.TopologyControl.Comparison.TopologyAdvancedComparisonFactory());
            var configuration = new ComparisonConfiguration { Criteria = ComparisonCriteriaEnum.Name | ComparisonCriteriaEnum.IpAddress | ComparisonCriteriaEnum.Connections };
            var comparison = Pump(comparisonManager.CompareTopologies(args[0], args[1], configuration));
            Console.WriteLine(comparison.IsSuccess ? "Comparison: topologies " + (comparison.Value ? "equal" : "differ") : "Comparison failed: " + comparison.ErrorMessage);

            // The IO-test API that IoCheckCore registered when DorroroInterop set up the container; else one
            // built from the parts its station, module and state calls use: no IO check manager (it drives
            // the controller server), no message box service and no alarm log (both WPF).
            IIoTestApiManager ioTestApi = ResolveIoTestApi()
                ?? new IoTestApiManager(null, new IoCheckerStateManager(null), new IoCheckDataManager(), new EventAggregator(), null);
            foreach (var station in ioTestApi.GetIoTestApiStations(devices, devices))
            {
                Console.WriteLine($"Station {station.Id} '{station.NameOfStation}' {station.IpAddress} {station.MacAddress}: IO test possible {station.IsIoTestPossible}, ready {station.IsIoTestReady}");
                foreach (var module in ioTestApi.GetIoTestApiModules(devices[station.Id].Modules))
                {
                    Console.WriteLine($"  slot {module.Slot} {module.Name} ({module.Category})");
                }
            }

            var running = ioTestApi.IsIoTestRunning();
            Console.WriteLine("IO test running: " + (running.IsSuccess ? "yes" : running.ErrorMessage));
            return 0;
        }

        /// <summary>
        /// Null when the container holds none, or (under Mono) cannot build it: its IO check manager
        /// needs WPF.
        /// </summary>
        private static IIoTestApiManager ResolveIoTestApi()
        {
            try
            {
                return ContainerLocator.Container?.Resolve<IIoTestApiManager>();
            }
            catch (Exception ex)
            {
                Console.WriteLine("IO-test API of the container not available: " + ex.GetBaseException().Message);
                return null;
            }
        }

        /// <summary>
        /// Scans with the IDorroroInterop that Dorroro.Interop.dll exports; null when it exports none.
        /// </summary>
        private static IList<IDevice> Scan(int seconds)
        {
            IDorroroInterop interop;
            try
            {
                interop = new CompositionContainer(new AssemblyCatalog(typeof(IDorroroInterop).Assembly)).GetExportedValueOrDefault<IDorroroInterop>();
            }
            catch (CompositionException ex)
            {
                // Under Mono: creating it runs IoCheckCore, whose IO check parts need WPF.
                Console.WriteLine("IDorroroInterop could not be created: no scan, the devices of the first snapshot are used");
                Console.WriteLine(ex.Message);
                return null;
            }

            if (interop == null)
            {
                Console.WriteLine("Dorroro.Interop.dll exports no IDorroroInterop: no scan, the devices of the first snapshot are used");
                return null;
            }

            interop.ScannerStatusChange += (s, e) => Console.WriteLine("Scanner: " + e.State);
            interop.Init();
            var adapter = interop.Adapters.First();
            Console.WriteLine("Adapter: " + adapter.DeviceDescription);
            interop.SetNetworkAdapter(adapter.UniqueName);
            interop.StartScan();

            // The scanner's events come through the dispatcher of the thread that created the interop.
            Pump(Task.Delay(TimeSpan.FromSeconds(seconds)));
            interop.StopScan();
            var devices = interop.Devices?.ToList() ?? new List<IDevice>();
            Console.WriteLine($"Devices found: {devices.Count}");
            return devices;
        }

        private static T Pump<T>(Task<T> task)
        {
            Pump((Task)task);
            return task.Result;
        }

        private static void Pump(Task task)
        {
            // Runs this thread's dispatcher until the task ends.
            var frame = new DispatcherFrame();
            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
            timer.Tick += (s, e) => frame.Continue = !task.IsCompleted;
            timer.Start();
            Dispatcher.PushFrame(frame);
            timer.Stop();
        }
    }
}
