/*
 * Reads wireless device and interface details as a phase of the scanner chain, using the SNMP
 * processor at fast speed. The SnmpActiveDevices value given to the constructor is stored and
 * passed, together with CommunicationFilter, to each ReadWirelessDetails call. Completion comes
 * back through CommunicationFinished, which runs Finish to detach and start NextPhase. Stop
 * detaches and stops the rest of the chain.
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
    /// Read detailed information about wireless devices and wireless interfaces.
    /// </summary>
    public class ReadWirelessDetailsPhase : ScannerPhase
    {
        /// <summary>
        /// Set once by the constructor and passed unchanged to the SNMP processor on every Process
        /// call.
        /// </summary>
        private SnmpActiveDevices deviceRange;

        public ReadWirelessDetailsPhase(IScannerProcessors scannerProcessors, SnmpActiveDevices deviceRange) : base(scannerProcessors)
        {
            this.deviceRange = deviceRange;
        }

        public override void Finish()
        {
            // Unsubscribing before NextPhase.Start keeps completions of later SNMP work from
            // calling this Finish again.
            ScannerProcessors.SnmpProcessor.CommunicationFinished -= CommunicationFinished;
            NextPhase.Start();
        }

        protected override void Process()
        {
            ScannerProcessors.SetScannerStatus(ScannerState.ReadingWirelessDetails);
            ScannerProcessors.SetCommunicationPhase(ScannerSpeed.Fast);
            ScannerProcessors.SnmpProcessor.CommunicationFinished += CommunicationFinished;
            // Subscribing before this call means a completion raised during the request still
            // reaches the handler.
            ScannerProcessors.SnmpProcessor.ReadWirelessDetails(CommunicationFilter, deviceRange);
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
                throw new NullReferenceException("ReadDetailsPhase NextPhase is null. Phases do not form circle. It has to start with stopped phase and end with stopped phase.");
            }

            if (previousPhases.Contains(this))
            {
                throw new ArgumentException("This instance of ReadDetailsPhase was already added. There is duplication of phase object instances in the factory.");
            }

            // Requires an exact ReadTopologyPhase earlier in the chain. It is tested after the
            // duplicate-instance check, so a repeated object fails first.
            if (!previousPhases.Any(p => p.GetType() == typeof(ReadTopologyPhase)))
            {
                throw new ArgumentException("Prerequisities for ReadDetailsPhase are not met. Previous phases do not contain ReadTopologyPhase.");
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
