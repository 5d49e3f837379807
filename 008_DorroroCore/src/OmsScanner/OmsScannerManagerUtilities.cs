using System;
using System.Collections.Generic;
using System.Linq;
using Dorroro.Common.Interfaces;
using Dorroro.Utilities;
using Velteza.Common.Base;
using Velteza.Common.Interfaces;
using Velteza.Scanner.Common.Interfaces;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Core.OmsScanner
{
    /// <summary>
    /// Hands the OMS scanner what Dorroro has: a request to read each time the network scanner
    /// goes idle, the devices of the online topology, the Dorroro PG/PC interface alias and the
    /// PG/PC check of the central IO read-out.
    /// </summary>
    public class OmsScannerManagerUtilities : IOmsScannerManagerUtilities
    {
        private readonly INetworkScannerManager scannerManager;
        private readonly ITopologyManager topologyManager;
        private readonly IPgPcChecker<ICentralIoPgPcUtilities> pgPcChecker;

        public OmsScannerManagerUtilities(INetworkScannerManager scannerManager, ITopologyManager topologyManager, IPgPcChecker<ICentralIoPgPcUtilities> pgPcChecker)
        {
            this.scannerManager = scannerManager;
            this.topologyManager = topologyManager;
            this.pgPcChecker = pgPcChecker;
            scannerManager.IdlePreprocessing += (sender, e) => ScanRequested?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler ScanRequested;

        public IEnumerable<IScannerDevice> Devices => topologyManager.OnlineTopology.DeviceCollection.Cast<IScannerDevice>().ToList();

        public IScannerDomainFactory DomainFactory => scannerManager.DomainFactory;

        public string PgPcInterfaceAlias => DorroroPgPc.PGPCAlias;

        public Result IsPgPcAvailable()
        {
            return pgPcChecker.IsCorrectPgPcAvailable();
        }
    }
}
