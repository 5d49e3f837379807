/*
 * Sets up the core's dependency-injection container and shared state when the object is
 * constructed. The constructor picks a container, initialises the DorroroManager singleton, and
 * registers the core managers, ProfiEnergy factories, scanner managers and utilities as
 * singletons. It chooses the process synchronisation factory by operating system. It then resolves
 * the network core manager straight away and registers a prebuilt ProfiEnergy basic communication
 * manager that wraps it.
 */
using System.Runtime;
using System.Runtime.InteropServices;
using Prism.Ioc;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Statistics;
using Dorroro.Core.CommunicationManager;
using Dorroro.Core.Container;
using Dorroro.Core.DcpManager;
using Dorroro.Core.Initialization;
using Dorroro.Core.IoLink;
using Dorroro.Core.Netscanner;
using Dorroro.Core.OmsScanner;
using Dorroro.Core.ProfiEnergy;
using Dorroro.Core.ProfiEnergy.Factories;
using Dorroro.Core.ProfiEnergy.Interfaces;
using Dorroro.Core.Reports;
using Dorroro.Core.ScannerFactories;
using Dorroro.Core.VendorManager;
using Dorroro.Utilities;
using Velteza.Common.Interfaces;
using Velteza.Core.S7Dos;
using Velteza.PlatformDependent.Synchronization;
using Velteza.Scanner.Common.Interfaces;
using Velteza.Scanner.ProfiEnergy;
using Velteza.Scanner.ProfiEnergy.CommunicationManagers;
using Velteza.Scanner.ProfiEnergy.Factories;
using Velteza.Scanner.ProfiEnergy.Interfaces;
using Velteza.Scanner.Processing.Domain;
using Velteza.S7;

namespace Dorroro.Core
{
    /// <summary>
    /// Has no fields or other members, so all of its effect lies in the container registrations and
    /// in the DorroroManager calls made while constructing it.
    /// </summary>
    public class DorroroCore
    {
        #region Constructor

        /// <summary>
        /// Used for Bootstrapper and __only__ for NetScanner.
        /// </summary>        
        public DorroroCore(IContainerProvider containerProvider, IContainerRegistry containerRegistry)
        {
            
            #region Container

            IContainerProvider cp;
            IContainerRegistry cr;
            // When no provider is given, a DryIoc-backed extension is installed in
            // ContainerLocator, and the registry is resolved from that container; the
            // containerRegistry argument is then not used.
            if (containerProvider == null)
            {
                ContainerLocator.SetContainerExtension(() => new DryIocContainerExtension());
                cp = ContainerLocator.Container;
                cr = cp.Resolve<IContainerRegistry>();
            }
            else
            {
                // Both arguments are used as given, so the caller must pass a provider and
                // registry from the same container.
                cp = containerProvider;
                cr = containerRegistry;
            }

            #endregion
            
            //Store providers
            DorroroManager.Instance.InitInfrastructure(containerProvider);
            // Runs before any registration below, so DorroroManager is initialised before these
            // services are registered or resolved.
            DorroroManager.Instance.InitDorroro();

            cr.RegisterSingleton<IIolCallDataManager, IolCallDataManager>();
            // A factory is used here so the statistics manager is constructed with the application
            // data subdirectory as its argument.
            cr.RegisterSingleton<IStatisticsManager>(c => new StatisticsManager(DorroroPath.AppDataSubDirectory));
            cr.RegisterSingleton<IReportManager, ReportManager>();
            cr.RegisterSingleton<IProfiEnergyScannerManager, ProfiEnergyScannerManager>();
            cr.RegisterSingleton<IProfiEnergyOmsScannerManager, ProfiEnergyOmsScannerManager>();
            cr.RegisterSingleton<IReadPeDataStateFactory, ReadPeDataStateFactory>();
            cr.RegisterSingleton<IReadPeDataPhaseFactory, ReadPeDataPhaseFactory>();
            cr.RegisterSingleton<IPeStateFactory, PeStateFactory>();
            cr.RegisterSingleton<IProfiEnergyObjectFactory, ProfiEnergyObjectFactory>();
            cr.RegisterSingleton<IPeCommandsStateFactory, PeCommandsStateFactory>();
            cr.RegisterSingleton<IVendorTableManager, VendorTableManager>();
            // One implementation class serves both this interface and IDiagnosticDataManager on
            // the next line.
            cr.RegisterSingleton<IDeviceDiagnosticDataManager, DeviceDiagnosticDataManager>();
            cr.RegisterSingleton<IDiagnosticDataManager, DeviceDiagnosticDataManager>();
            cr.RegisterSingleton<INetworkCoreManager, NetworkCoreManager>();
            cr.RegisterSingleton<IDcpResetNetworkParametersManager, DcpResetNetworkParametersManager>();
            cr.RegisterSingleton<IDcpSetNetworkParametersManager, DcpSetNetworkParametersManager>();
            cr.RegisterSingleton<IScannerFactoriesManager, ScannerFactoriesManager>();
            cr.RegisterSingleton<ICommunicationManager, CommunicationManager.CommunicationManager>();
            cr.RegisterSingleton<ITopologyManager, TopologyManager>();
            cr.RegisterSingleton<INetworkAdaptersManager, NetworkAdaptersManager>();
            
            // Checked at run time, so the same build registers the Linux factory on Linux and the
            // Windows factory on every other platform.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                cr.RegisterSingleton<IProcessSyncServiceFactory, LinuxProcessSyncServiceFactory>();
            }
            else
            {
                cr.RegisterSingleton<IProcessSyncServiceFactory, WindowsProcessSyncServiceFactory>();
            }

            cr.RegisterSingleton<INetworkScannerManager, NetworkScannerManager>();
            
            cr.RegisterSingleton<ICentralIoPgPcUtilities, CentralIoPgPcUtilities>();
            cr.RegisterSingleton<IPgPcChecker<ICentralIoPgPcUtilities>, PgPcChecker<ICentralIoPgPcUtilities>>();
            cr.RegisterSingleton<IOmsScannerManagerUtilities, OmsScannerManagerUtilities>();
            cr.RegisterSingleton<IS7ScannerManager, S7Manager>();
            
            cr.RegisterSingleton<IAuxiliaryCoreManager, AuxiliaryCoreManager>();
            cr.RegisterSingleton<object, NetscannerProcessor>();
            cr.RegisterSingleton<IDeviceAvailabilityManager, DeviceAvailabilityManager>();
            cr.RegisterSingleton<IPeBasicCommunicationManager, PeBasicCommunicationManager>();
            cr.RegisterSingleton<IPeOmsCommunicationManager, PeOmsCommunicationManager>();

            // Resolving here creates the network core manager during construction, so it and
            // everything it depends on must already be registered above this line.
            var compScannerManager = cp.Resolve<INetworkCoreManager>();            
            // The cast throws InvalidCastException if the resolved manager does not implement
            // IScannerNetworkCoreManager.
            var compPnScannerManger = new PeBasicCommunicationManager((IScannerNetworkCoreManager)compScannerManager);
            // Registers a factory that returns the instance built above, for the same interface
            // already registered by type on an earlier line.
            cr.RegisterSingleton<IPeBasicCommunicationManager>(uc => compPnScannerManger);
            cr.RegisterSingleton<IProfiEnergyDataManager, ProfiEnergyDataManager>();
        }
        #endregion
        
    }
}
