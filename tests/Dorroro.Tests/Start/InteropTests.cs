using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Threading;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Dorroro.Interop.Abstract;
using PcapDotNet.StandIn;
using Prism.Ioc;
using Velteza.Scanner.Common.Interfaces;
using Xunit;

namespace Dorroro.Tests.Start
{
    /// <summary>
    /// The interop as another program takes it, from the MEF export of Dorroro.Interop.dll, on the
    /// stand-in network of Data/Scanner/standin-network.xml. Its scan reports through the
    /// dispatcher's Invoke, which Mono lacks: that part is followed by reading (the scan beneath it
    /// is tested in NetworkScannerManagerTests).
    /// </summary>
    [Collection("StandInNetwork")]
    public class InteropTests
    {
        static InteropTests()
        {
            Environment.SetEnvironmentVariable("DORRORO_STANDIN_NETWORK", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Scanner", "standin-network.xml"));
        }

        [Fact]
        public void InteropSelectsTheStandInAdapterAndFlashesADevice()
        {
            var interop = new CompositionContainer(new AssemblyCatalog(typeof(IDorroroInterop).Assembly)).GetExportedValue<IDorroroInterop>();
            interop.Init();
            var adapter = interop.Adapters.Single(a => a.UniqueName.EndsWith(StandInNetwork.AdapterId));
            interop.SetNetworkAdapter(adapter.UniqueName);

            var container = ContainerLocator.Container;
            Assert.Same(adapter, container.Resolve<INetworkAdaptersManager>().SelectedAdapter);
            Assert.Equal(DorroroState.ScannerStopped, interop.ScannerStatus);
            var standInDevice = StandInNetwork.Devices.Single(d => d.NameOfStation == "io-1");
            var device = new Device { ChassisId = standInDevice.MacAddress.ToString(), NameOfStation = "io-1" };
            var signals = standInDevice.SignalCount;

            // The host flashes through the core's indication manager that the interop stops with
            // FlashStop (which, before a scan has built the online topology, has nothing to stop).
            container.Resolve<IDeviceIndicationManager>().StartIndicateDevice(device);
            Assert.True(SpinWait.SpinUntil(() => standInDevice.SignalCount > signals, 5000), "the device saw no DCP signal");
            Assert.True(device.IsIndicated);
            Assert.Null(interop.Devices);
            interop.FlashStop();
        }
    }
}
