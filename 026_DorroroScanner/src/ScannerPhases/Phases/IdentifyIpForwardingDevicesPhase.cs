/*
 * Runs ICMP discovery of devices that can forward ICMP requests, as one link in the phase chain.
 * Process sets the status and the slower speed, then subscribes to the ICMP processor's completion
 * event. It then starts DiscoverIpForwardedDevices, which takes no filter, and completion leads
 * through Finish to NextPhase.Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.ScannerPhases.Domain;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.ScannerPhases.Phases
{
    /// <summary>
    /// Send ICMP requests to devices, which are capable of forwarding ICMP requests to other devices. This will make these devices available in discovery.
    /// </summary>
    public class IdentifyIpForwardingDevicesPhase : ScannerPhase
    {
        public IdentifyIpForwardingDevicesPhase(IScannerProcessors scannerProcessors) : base(scannerProcessors)
        {
        }

        public override void Finish()
        {
            ScannerProcessors.IcmpProcessor.CommunicationFinished -= CommunicationFinished;
            NextPhase.Start();
        }

        protected override void Process()
        {
            ScannerProcessors.SetScannerStatus(ScannerState.IdentifyingIpForwardingDevices);
            ScannerProcessors.SetCommunicationPhase(ScannerSpeed.Slower);
            ScannerProcessors.IcmpProcessor.CommunicationFinished += CommunicationFinished;
            ScannerProcessors.IcmpProcessor.DiscoverIpForwardedDevices();
        }

        public override void Stop()
        {
            ScannerProcessors.IcmpProcessor.CommunicationFinished -= CommunicationFinished;
            // On a stop the ICMP processor is refreshed after the handler is removed and before
            // the stop moves on to NextPhase.
            ScannerProcessors.IcmpProcessor.Refresh();
            NextPhase.Stop();
        }

        public override void Validate(List<IScannerDomainPhase> previousPhases)
        {
            if (NextPhase == null)
            {
                throw new NullReferenceException("IdentifyIcmpDevicesPhase NextPhase is null. Phases do not form circle. It has to start with stopped phase and end with stopped phase.");
            }

            // Only an exact StoppedPhase earlier in the accumulated list meets the requirement. If
            // this phase is validated first, with an empty list, the check throws
            // ArgumentException.
            if (!previousPhases.Any(p => p.GetType() == typeof(StoppedPhase)))
            {
                throw new ArgumentException("Prerequisities for IdentifyIcmpDevicesPhase are not met. Previous phases do not contain StoppedPhase.");
            }

            // The phase adds itself only after its checks pass and then recurses into NextPhase,
            // so the list grows by one phase per link as validation walks the chain.
            previousPhases.Add(this);
            NextPhase.Validate(previousPhases);
        }

        private void CommunicationFinished(object sender, EventArgs e)
        {
            Finish();
        }
    }
}
