using System;
using System.Net;
using Velteza.Common.Extensions;

namespace Dorroro.Scanner.Infrastructure
{
    /// <summary>
    /// Shared base of the protocol processors: the scan data, the settings, the utilities and the
    /// event that tells the running phase that the processor's exchange is over.
    /// </summary>
    public abstract class ProcessorBase
    {
        protected ProcessorBase(ScannerDataManager dataManager, ScannerSettings settings, IScannerUtilities scannerUtilities)
        {
            DataManager = dataManager;
            Settings = settings;
            Utilities = scannerUtilities;
        }

        /// <summary>
        /// Raised once a processor has finished the exchange that a phase started.
        /// </summary>
        public event EventHandler CommunicationFinished;

        public ScannerDataManager DataManager { get; private set; }

        public ScannerSettings Settings { get; private set; }

        public IScannerUtilities Utilities { get; private set; }

        protected void NotifyCommunicationFinished()
        {
            CommunicationFinished?.Invoke(this, EventArgs.Empty);
        }

        protected static bool IsIpAddressEqualOrHigher(IPAddress address, IPAddress other)
        {
            return address.IsIpAddressEqualOrHigher(other);
        }

        protected static bool IsIpAddressHigher(IPAddress address, IPAddress other)
        {
            return address.IsIpAddressEqualOrHigher(other) && !address.Equals(other);
        }
    }
}
