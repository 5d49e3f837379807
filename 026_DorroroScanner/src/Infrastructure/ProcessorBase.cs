using System;
using System.Net;
using Velteza.Common.Extensions;
using Velteza.Scanner.Domain.Interfaces;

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

        /// <summary>
        /// True from the start of a phase's exchange until it is reported finished.
        /// </summary>
        public bool IsActive { get; protected set; }

        protected void NotifyCommunicationFinished()
        {
            IsActive = false;
            CommunicationFinished?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The scanner's own address in the device's subnet: the DSC table's local address for
        /// that subnet, else the adapter address.
        /// </summary>
        protected string GetDscIpAddress(IScannerDevice device)
        {
            if (DataManager.DscTable.TryGetIpAddress(device, out var entry) && entry.IpAddress != null)
            {
                return entry.IpAddress.ToString();
            }
            return DataManager.IpAddress;
        }

        /// <summary>
        /// The engineering PC's own interface is left out of the device reads.
        /// </summary>
        protected bool IsStep7Pc(IScannerDevice device)
        {
            return device.IsStep7Pc();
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
