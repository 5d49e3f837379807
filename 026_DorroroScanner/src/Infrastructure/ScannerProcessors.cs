/*
 * Builds the set of protocol processors around one data manager and one settings object, and
 * exposes them as properties. Phase and status changes are forwarded to the callbacks given at
 * construction, and Refresh walks the processors in a fixed order.
 */
using System;
using Velteza.Scanner.Domain;

namespace Dorroro.Scanner.Infrastructure
{
    public class ScannerProcessors : IScannerProcessors
    {
        private readonly Action<ScannerSpeed> setCommunicationPhase;
        private readonly Action<ScannerState> scannerStatusChanged;

        public ScannerProcessors(ScannerDataManager dataManager, ScannerSettings settings, IScannerUtilities scannerUtilities, Action<ScannerSpeed> setCommunicationPhase,
            Action<ScannerState> scannerStatusChanged)
        {
	        this.setCommunicationPhase = setCommunicationPhase;
	        this.scannerStatusChanged = scannerStatusChanged;
	        ScannerSettings = settings;
            DataManager = dataManager;
	        ScannerUtilities = scannerUtilities;
            // Order matters: ARP and DCP are created first because ICMP, EPM and SNMP take them as
            // dependencies, and EPM must exist before the read-implicit and PNIO processors that
            // receive it.
            DcpProcessor = new DcpProcessor(dataManager, settings, scannerUtilities);
            ArpProcessor = new ArpProcessor(dataManager, settings, scannerUtilities);
            IcmpProcessor = new IcmpProcessor(dataManager, settings, scannerUtilities, ArpProcessor);
            EpmProcessor = new EpmProcessor(dataManager, settings, scannerUtilities, ArpProcessor);
            SnmpProcessor = new SnmpProcessor(dataManager, settings, scannerUtilities, ArpProcessor, DcpProcessor);
            ReadImplicitProcessor = new ReadImplicitProcessor(dataManager, settings, scannerUtilities, EpmProcessor);
            PnioProcessor = new PnioProcessor(dataManager, settings, scannerUtilities, EpmProcessor);
            LldpProcessor = new LldpProcessor(dataManager, settings, scannerUtilities);
        }

        public ScannerDataManager DataManager { get; private set; }

        public ScannerSettings ScannerSettings { get; private set; }

        public ArpProcessor ArpProcessor { get; private set; }

        public DcpProcessor DcpProcessor { get; private set; }

        public EpmProcessor EpmProcessor { get; private set; }

        public IcmpProcessor IcmpProcessor { get; private set; }

        public PnioProcessor PnioProcessor { get; private set; }

        public ReadImplicitProcessor ReadImplicitProcessor { get; private set; }

        public SnmpProcessor SnmpProcessor { get; private set; }

        public LldpProcessor LldpProcessor { get; private set; }

        public IScannerUtilities ScannerUtilities { get; private set; }

        /// <summary>
        /// Forwards to the constructor callback; a null callback makes this throw, as Invoke is
        /// called without a null check.
        /// </summary>
        public void SetCommunicationPhase(ScannerSpeed scannerSpeed)
        {
            setCommunicationPhase.Invoke(scannerSpeed);
        }

        /// <summary>
        /// Same forwarding as SetCommunicationPhase, to the status callback.
        /// </summary>
        public void SetScannerStatus(ScannerState scannerState)
        {
            scannerStatusChanged.Invoke(scannerState);
        }

		/// <summary>
		/// Refreshes seven processors; LldpProcessor is not part of this sequence.
		/// </summary>
		public void Refresh()
	    {
		    DcpProcessor.Refresh();
		    ArpProcessor.Refresh();
		    EpmProcessor.Refresh();
		    IcmpProcessor.Refresh();
		    SnmpProcessor.Refresh();
		    ReadImplicitProcessor.Refresh();
		    PnioProcessor.Refresh();
	    }
    }
}
