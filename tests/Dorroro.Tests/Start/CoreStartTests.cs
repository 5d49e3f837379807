using System;
using System.IO;
using System.Linq;
using Dorroro.Common.Interfaces;
using Dorroro.Core;
using PcapDotNet.StandIn;
using Prism.Ioc;
using Velteza.Common.Interfaces;
using Velteza.Scanner.Common.Interfaces;
using Xunit;

namespace Dorroro.Tests.Start
{
    /// <summary>
    /// The core's start without a bootstrapper, as the interop starts it: DorroroCore builds its own
    /// container, which holds the managers that the interop and the IO check take, all over one
    /// network core on the stand-in network.
    /// </summary>
    [Collection("StandInNetwork")]
    public class CoreStartTests
    {
        static CoreStartTests()
        {
            Environment.SetEnvironmentVariable("DORRORO_STANDIN_NETWORK", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Scanner", "standin-network.xml"));
        }

        [Fact]
        public void CoreWithoutBootstrapperResolvesTheManagersOfTheInteropAndTheIoCheck()
        {
            new DorroroCore(null, null);
            var container = ContainerLocator.Container;

            var networkCore = container.Resolve<INetworkCoreManager>();
            var adapters = container.Resolve<INetworkAdaptersManager>();
            Assert.EndsWith(StandInNetwork.AdapterId, adapters.AvailableAdapters.Single().UniqueName);
            var topologyManager = container.Resolve<ITopologyManager>();
            var scannerManager = container.Resolve<INetworkScannerManager>();
            Assert.Same(scannerManager, container.Resolve<INetworkScannerManager>());
            Assert.Same(networkCore, container.Resolve<INetworkCoreManager>());
            Assert.NotNull(container.Resolve<IDeviceIndicationManager>());
            Assert.NotNull(container.Resolve<ICommunicationManager>());
            Assert.NotNull(container.Resolve<IAuxiliaryCoreManager>());
            Assert.NotNull(container.Resolve<ICaptureManager>());
            Assert.NotNull(container.Resolve<IGsdmlManager>());
            Assert.NotNull(container.Resolve<IGsdmlValueItemRangeManager>());
            Assert.NotNull(container.Resolve<ILanguageManager>());
            Assert.NotNull(container.Resolve<IReportManager>());
        }
    }
}
