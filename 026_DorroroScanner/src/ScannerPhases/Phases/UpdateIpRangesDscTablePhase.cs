/*
 * Completes unfinished MAC address records in the DSC table from ARP responses, as a step of the
 * phase chain. Process sets the status and the slower speed, subscribes to the ARP processor's
 * completion event and calls UpdateIpRangesDscTable with CommunicationFilter. Completion calls
 * Finish, which detaches and starts NextPhase, and Stop detaches and forwards the stop without
 * refreshing the processor.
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
    /// Complete unfinished MAC address records in DSC table based on ARP responses. Maintenance purpose only. DSC Table is used for all types of devices.
    /// </summary>
    public class UpdateIpRangesDscTablePhase : ScannerPhase
    {
        public UpdateIpRangesDscTablePhase(IScannerProcessors scannerProcessors) : base(scannerProcessors)
        {
        }

        public override void Finish()
        {
            // The ARP processor's event is shared, so the handler must come off before the next
            // phase starts. Otherwise a later ARP completion would run this Finish and start
            // NextPhase again.
            ScannerProcessors.ArpProcessor.CommunicationFinished -= CommunicationFinished;
            NextPhase.Start();
        }

        protected override void Process()
        {
            ScannerProcessors.SetScannerStatus(ScannerState.UpdatingDscTable);
            ScannerProcessors.SetCommunicationPhase(ScannerSpeed.Slower);
            ScannerProcessors.ArpProcessor.CommunicationFinished += CommunicationFinished;
            ScannerProcessors.ArpProcessor.UpdateIpRangesDscTable(CommunicationFilter);
        }

        public override void Stop()
        {
            ScannerProcessors.ArpProcessor.CommunicationFinished -= CommunicationFinished;
            NextPhase.Stop();
        }

        public override void Validate(List<IScannerDomainPhase> previousPhases)
        {
            if (NextPhase == null)
            {
                throw new NullReferenceException("UpdateDscTablePhase NextPhase is null. Phases do not form circle. It has to start with stopped phase and end with stopped phase.");
            }

            // Rejects a list that already holds this exact object, so a chain that passes the same
            // instance twice fails instead of looping.
            if (previousPhases.Contains(this))
            {
                throw new ArgumentException("This instance of UpdateIpRangesDscTablePhase was already added. There is duplication of phase object instances in the factory.");
            }

            // An exact StoppedPhase must precede this phase. For a list that holds only an
            // IdentifyDevicesPhase, for example, the check throws ArgumentException.
            if (!previousPhases.Any(p => p.GetType() == typeof(StoppedPhase)))
            {
                throw new ArgumentException("Prerequisities for UpdateDscTablePhase are not met. Previous phases do not contain StoppedPhase.");
            }

            previousPhases.Add(this);
            // The list is shared across the whole recursive walk, so every later phase sees this
            // one as a predecessor.
            NextPhase.Validate(previousPhases);
        }

        private void CommunicationFinished(object sender, EventArgs e)
        {
            Finish();
        }
    }
}
