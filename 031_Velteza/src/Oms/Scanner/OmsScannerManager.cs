namespace Velteza.Oms.Scanner
{
    using System;
    using System.Collections.Generic;

    using Velteza.Common.Interfaces;
    using Velteza.Oms.Scanner.OmsScannerStates.Domain;
    using Velteza.Scanner.Common.Interfaces;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// Reads the on-board modules (the rack) of the controllers of the online topology over OMS
    /// each time the host's scanner asks, while the option "ReadOmsInfoFromControllers" is set,
    /// scanning is enabled and the PG/PC interface is available.
    /// </summary>
    public class OmsScannerManager : IOmsScannerManager
    {
        private readonly INetworkAdaptersManager adaptersManager;
        private readonly IOptionsManagerV2 optionsManager;
        private readonly IOmsScannerManagerUtilities utilities;
        private readonly IOmsScannerStateFactory stateFactory;

        public OmsScannerManager(INetworkAdaptersManager adaptersManager, IOptionsManagerV2 optionsManager, IOmsScannerManagerUtilities utilities, IOmsScannerStateFactory stateFactory)
        {
            this.adaptersManager = adaptersManager;
            this.optionsManager = optionsManager;
            this.utilities = utilities;
            this.stateFactory = stateFactory;
            utilities.ScanRequested += (sender, e) => Scan();
        }

        public bool IsScanningEnabled { get; set; } = true;

        public void Scan()
        {
            var option = optionsManager.GetOptionValue<bool>("ReadOmsInfoFromControllers");
            if (IsScanningEnabled && option.IsSuccess && option.Value && adaptersManager.IsAdapterSelected && utilities.IsPgPcAvailable().IsSuccess)
            {
                ReadControllers(utilities.Devices);
            }
        }

        /// <summary>
        /// Reads the rack of each controller among <paramref name="devices"/> through the selected
        /// adapter; the whole state chain runs on the calling thread.
        /// </summary>
        public void ReadControllers(IEnumerable<IScannerDevice> devices)
        {
            var context = new OmsScannerContext(adaptersManager.SelectedAdapter.DeviceDescription, utilities.PgPcInterfaceAlias, utilities.DomainFactory);
            stateFactory.Create(devices, context).Process();
        }
    }
}
