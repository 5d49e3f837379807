using System;
using System.IO;
using System.Linq;
using System.Windows;
using Dorroro.Common.Interfaces;
using Dorroro.Core;
using Microsoft.Practices.Unity;
using PcapDotNet.StandIn;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Prism.Unity;
using Velteza.Common.Interfaces;
using Velteza.Scanner.Common.Interfaces;
using Xunit;

namespace Dorroro.Tests.Start
{
    /// <summary>
    /// The core's start without a bootstrapper, as the interop starts it: DorroroCore builds its own
    /// container, which holds the managers that the interop and the IO check take, all over one
    /// network core on the stand-in network. With the program's bootstrapper the core goes into the
    /// bootstrapper's container instead.
    /// </summary>
    [Collection("StandInNetwork")]
    public class CoreStartTests
    {
        static CoreStartTests()
        {
            Environment.SetEnvironmentVariable("DORRORO_STANDIN_NETWORK", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Scanner", "standin-network.xml"));
        }

        /// <summary>
        /// The Prism stand-in's start order (catalog, container, its configuration, no regions or shell, modules)
        /// with DorroroCore resolved in the configuration, as the program's Bootstrapper does. The
        /// Bootstrapper itself, like each module's RegisterTypes, names WPF views, which Mono cannot load.
        /// </summary>
        private class CoreBootstrapper : UnityBootstrapper
        {
            protected override void ConfigureContainer()
            {
                base.ConfigureContainer();
                Container.Resolve<DorroroCore>();
            }

            // The region adapters map WPF controls.
            protected override RegionAdapterMappings ConfigureRegionAdapterMappings() => null;

            protected override DependencyObject CreateShell() => null;
        }

        [Fact]
        public void CoreInTheBootstrappersContainerRegistersItsManagersThere()
        {
            var bootstrapper = new CoreBootstrapper();
            bootstrapper.Run();
            var container = bootstrapper.Container;

            // The modules resolve from ContainerLocator: the core's managers are in that container,
            // beside the bootstrapper's event aggregator, which the core leaves in place.
            Assert.Same(container, ((UnityContainerExtension)ContainerLocator.Container).Instance);
            Assert.Same(container.Resolve<INetworkScannerManager>(), ContainerLocator.Container.Resolve<INetworkScannerManager>());
            Assert.Same(container.Resolve<IEventAggregator>(), container.Resolve<Microsoft.Practices.Prism.Events.IEventAggregator>());
            Assert.NotNull(container.Resolve<ITopologyManager>());
            Assert.NotNull(container.Resolve<IGsdmlManager>());
        }

        [Fact]
        public void CoreWithoutBootstrapperResolvesTheManagersOfTheInteropAndTheIoCheck()
        {
            new DorroroCore(null, null);
            var container = ContainerLocator.Container;

            var networkCore = container.Resolve<INetworkCoreManager>();
            var adapters = container.Resolve<INetworkAdaptersManager>();
            Assert.EndsWith(StandInNetwork.AdapterId, adapters.AvailableAdapters.Single().UniqueName);
            container.Resolve<ITopologyManager>();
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
