/*
 * Drives the interface-identification step of the scanner phase chain through the SNMP processor.
 * Process sets the status and fast speed, subscribes to the processor's CommunicationFinished
 * event, and asks it to identify interfaces for the devices that pass CommunicationFilter. The
 * event handler calls Finish, which detaches and starts NextPhase. Stop detaches and passes the
 * stop down the chain, and Validate checks the chain before use.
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
    /// Read interface descriptions and MAC addresses
    /// </summary>
    public class IdentifyInterfacesPhase : ScannerPhase
    {
        public IdentifyInterfacesPhase(IScannerProcessors scannerProcessors) : base(scannerProcessors)
        {
        }

        public override void Finish()
        {
            // The handler is removed before the next phase starts because the SNMP processor is
            // shared. A later completion raised for another phase's work would otherwise call this
            // Finish again.
            ScannerProcessors.SnmpProcessor.CommunicationFinished -= CommunicationFinished;
            NextPhase.Start();
        }

        protected override void Process()
        {
            ScannerProcessors.SetScannerStatus(ScannerState.IdentifyingInterfaces);
            ScannerProcessors.SetCommunicationPhase(ScannerSpeed.Fast);
            // Subscribing before the request is sent means a completion raised during the call
            // still reaches this phase.
            ScannerProcessors.SnmpProcessor.CommunicationFinished += CommunicationFinished;
            ScannerProcessors.SnmpProcessor.IdentifyInterfaces(CommunicationFilter);
        }

        public override void Stop()
        {
            ScannerProcessors.SnmpProcessor.CommunicationFinished -= CommunicationFinished;
            NextPhase.Stop();
        }

        public override void Validate(List<IScannerDomainPhase> previousPhases)
        {
            if (NextPhase == null)
            {
                throw new NullReferenceException("IdentifyInterfacesPhase NextPhase is null. Phases do not form circle. It has to start with stopped phase and end with stopped phase.");
            }

            if (previousPhases.Contains(this))
            {
                throw new ArgumentException("This instance of IdentifyInterfacesPhase was already added. There is duplication of phase object instances in the factory.");
            }

            // The type match is exact, so a subclass of IdentifyDevicesPhase earlier in the list
            // does not meet the requirement.
            if (!previousPhases.Any(p => p.GetType() == typeof(IdentifyDevicesPhase)))
            {
                throw new ArgumentException("Prerequisities for IdentifyInterfacesPhase are not met. Previous phases do not contain IdentifyDevicesPhase.");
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
