/*
 * Reads the central I/O modules from the controllers each time the network scanner raises
 * IdlePreprocessing. It does this only when the option ReadOmsInfoFromControllers is on and the
 * PG/PC check passes. It then builds a CentralIoModuleUtilities from the scanner's domain factory,
 * the selected adapter and the PG/PC alias. The state factory turns this into a state tree, which
 * runs synchronously on the thread that raised the event.
 */
using System;
using System.Windows;
using Dorroro.Common.Interfaces;
using Dorroro.Gsdml.Interfaces;
using Velteza.Scanner.Common.Interfaces;
using IGsdmlManager = Dorroro.Gsdml.Interfaces.IGsdmlManager;
using Dorroro.IoCheckerApplication.OmsScanner.OmsScannerStates.Domain;
using Dorroro.IoCheckerApplication.OmsScanner.OmsScannerStates.Factories;
using Dorroro.Utilities;
using Velteza.Core.S7Dos;
using Velteza.Oms.Managers;
using Velteza.Scanner.Domain.Interfaces;
using Velteza.Services.Interfaces;

#pragma warning disable 1591
namespace Dorroro.IoCheckerApplication.OmsScanner
{
	public class CentralIoScannerManager : ICentralIoScannerManager
	{
		#region private fields

		private ITopologyManager topologyManager;
		private IGsdmlManager gsdmlManager;
		private INetworkScannerManager scannerManager;
		private INetworkAdaptersManager adapterManager;
        private IOptionsManagerV2 optionsManagerV2;
        private OmsSessionManager omsManager;
        private string pgPcAlias;
	    private IPgPcChecker pgPcChecker;

		#endregion

		#region Constructor

		public CentralIoScannerManager(INetworkScannerManager scannerManager, INetworkAdaptersManager adapterManager, ITopologyManager topologyManager, IGsdmlManager gsdmlManager, IOptionsManagerV2 optionsManagerV2)
		{
		    this.topologyManager = topologyManager;
		    this.gsdmlManager = gsdmlManager;
		    this.scannerManager = scannerManager;
		    this.adapterManager = adapterManager;
            this.optionsManagerV2 = optionsManagerV2;
		    omsManager = new OmsSessionManager();
            pgPcAlias = DorroroPgPc.PGPCAlias;
            pgPcChecker = new PgPcChecker( new CentralIoPgPcUtilities());
			
            // WeakEventManager lets the scanner manager raise the event without its subscription
            // keeping this object alive.
            WeakEventManager<INetworkScannerManager, EventArgs>.AddHandler(this.scannerManager, "IdlePreprocessing", ScannerManagerIdlePreprocessing);
		}
	    
        private void ScannerManagerIdlePreprocessing(object sender, EventArgs e)
        {
            ReadCentralIoModules();
        }
		#endregion

		public void ReadCentralIoModules()
		{            
            var result = optionsManagerV2.GetOptionValue<bool>("ReadOmsInfoFromControllers");
            // Reading the option can fail; a failure is treated like false. The PG/PC check runs
            // only when the option is on, because && stops at the first false.
            if (result.IsSuccess && result.Value && pgPcChecker.IsCorrectPgPcAvailable().IsSuccess)
            {
                var utilities = new CentralIoModuleUtilities
                {
                    DomainFactory = this.scannerManager.DomainFactory,
                    NetworkAdapter = this.adapterManager.SelectedAdapter,
                    PGPCInterfaceAlias = this.pgPcAlias                    
                };
                // Create returns the root StartState; calling Process on it runs every controller
                // branch under it in turn.
                ICentralIoModuleState omsScannerStateFactory = new CentralIoModulesStateFactory().Create(this.topologyManager, this.gsdmlManager, utilities);
                omsScannerStateFactory.Process();
            }                         
		}		
	}
}
