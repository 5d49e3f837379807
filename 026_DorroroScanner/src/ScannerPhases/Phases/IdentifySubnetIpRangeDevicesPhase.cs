/*
 * Pings the devices in the subnet IP ranges as a step of the phase chain, using the ICMP processor
 * at the slower speed. DiscoverDevicesInSubnetIpRanges starts after the phase subscribes to
 * CommunicationFinished. When the processor reports completion, the handler calls Finish, which
 * detaches and starts NextPhase. Stop detaches, refreshes the processor and stops the rest of the
 * chain.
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
    /// Send ICMP requests to all devices within subnet IP ranges. This will make them available in discovery.
    /// </summary>
    public class IdentifySubnetIpRangeDevicesPhase : ScannerPhase
    {
        public IdentifySubnetIpRangeDevicesPhase(IScannerProcessors scannerProcessors) : base(scannerProcessors)
        {
        }

        public override void Finish()
        {
            // The handler must come off first because the ICMP processor is shared. If the next
            // phase runs its own ICMP work, that completion would otherwise call this Finish a
            // second time and start NextPhase again.
            ScannerProcessors.IcmpProcessor.CommunicationFinished -= CommunicationFinished;
            NextPhase.Start();
        }

        protected override void Process()
        {
            ScannerProcessors.SetScannerStatus(ScannerState.IdentifyingSubnetIpRangeDevices);
            ScannerProcessors.SetCommunicationPhase(ScannerSpeed.Slower);
            ScannerProcessors.IcmpProcessor.CommunicationFinished += CommunicationFinished;
            ScannerProcessors.IcmpProcessor.DiscoverDevicesInSubnetIpRanges();
        }

        public override void Stop()
        {
            ScannerProcessors.IcmpProcessor.CommunicationFinished -= CommunicationFinished;
            ScannerProcessors.IcmpProcessor.Refresh();
            NextPhase.Stop();
        }

        public override void Validate(List<IScannerDomainPhase> previousPhases)
        {
            if (NextPhase == null)
            {
                throw new NullReferenceException("IdentifyIcmpDevicesPhase NextPhase is null. Phases do not form circle. It has to start with stopped phase and end with stopped phase.");
            }

            // A validation that begins at this phase with an empty list fails here, because no
            // StoppedPhase comes before it.
            if (!previousPhases.Any(p => p.GetType() == typeof(StoppedPhase)))
            {
                throw new ArgumentException("Prerequisities for IdentifyIcmpDevicesPhase are not met. Previous phases do not contain StoppedPhase.");
            }

            previousPhases.Add(this);
            NextPhase.Validate(previousPhases);
        }

        private void CommunicationFinished(object sender, EventArgs e)
        {
            Finish();
        }
    }
}
