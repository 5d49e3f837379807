/*
 * Updates the names of ICMP-found devices that are not Profinet devices, as a chain phase run
 * through the ICMP processor at fast speed. Process subscribes to completion and then calls
 * UpdateDeviceNames with CommunicationFilter. The completion handler runs Finish, which detaches
 * and starts NextPhase. Stop detaches and stops the rest of the chain but, unlike the ICMP
 * discovery phases, does not refresh the processor.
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
    /// Update name of ICMP devices, which are not Profinet devices
    /// </summary>
    public class UpdateNonProfinetDevicesPhase : ScannerPhase
    {
        public UpdateNonProfinetDevicesPhase(IScannerProcessors scannerProcessors) : base(scannerProcessors)
        {
        }

        public override void Finish()
        {
            // Other ICMP phases attach to this same processor event, so removing the handler first
            // keeps their completions from calling this Finish.
            ScannerProcessors.IcmpProcessor.CommunicationFinished -= CommunicationFinished;
            NextPhase.Start();
        }

        protected override void Process()
        {
            ScannerProcessors.SetScannerStatus(ScannerState.UpdatingNonProfinetDevices);
            ScannerProcessors.SetCommunicationPhase(ScannerSpeed.Fast);
            ScannerProcessors.IcmpProcessor.CommunicationFinished += CommunicationFinished;
            ScannerProcessors.IcmpProcessor.UpdateDeviceNames(CommunicationFilter);
        }

        public override void Stop()
        {
            ScannerProcessors.IcmpProcessor.CommunicationFinished -= CommunicationFinished;
            NextPhase.Stop();
        }

        public override void Validate(List<IScannerDomainPhase> previousPhases)
        {
            if (NextPhase == null)
            {
                throw new NullReferenceException("AssignDeviceParamsPhase NextPhase is null. Phases do not form circle. It has to start with stopped phase and end with stopped phase.");
            }

            // The same object appearing twice is rejected here, before the prerequisite check
            // runs.
            if (previousPhases.Contains(this))
            {
                throw new ArgumentException("This instance of AssignDeviceParamsPhase was already added. There is duplication of phase object instances in the factory.");
            }

            // Requires an exact IdentifyDevicesPhase earlier in the chain, so the name update runs
            // only after devices have been identified.
            if (!previousPhases.Any(p => p.GetType() == typeof(IdentifyDevicesPhase)))
            {
                throw new ArgumentException("Prerequisities for AssignDeviceParamsPhase are not met. Previous phases do not contain IdentifyDevicesPhase.");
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
