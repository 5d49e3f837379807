namespace Dorroro.Scanner.ScannerPhases.Phases
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Infrastructure;
    using Domain;
    using Velteza.Scanner.Domain;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// Scanner phase for reading of LLDP details data from SNMP records.
    /// </summary>
    public class ReadDetailsPhase : ScannerPhase
    {
        /// <summary>
        /// This field holds the device set passed in at construction and is handed unchanged to
        /// every ReadDetails call.
        /// </summary>
        private SnmpActiveDevices deviceRange;

        /// <summary>
        /// Creates instance of ReadDetailsPhase.
        /// </summary>
        /// <param name="scannerProcessors">Scanner processors available to the phase.</param>
        /// <param name="deviceRange">Devices to read details from.</param>
        public ReadDetailsPhase(IScannerProcessors scannerProcessors, SnmpActiveDevices deviceRange)
            : base(scannerProcessors)
        {
            this.deviceRange = deviceRange;
        }

        /// <summary>
        /// Finishes processing and starts next phase.
        /// </summary>
        public override void Finish()
        {
            // The handler is removed before the next phase starts. The SNMP processor is shared,
            // and a later completion would otherwise finish this phase again.
            ScannerProcessors.SnmpProcessor.CommunicationFinished -= CommunicationFinished;
            NextPhase.Start();
        }

        /// <summary>
        /// Processes current phase.
        /// </summary>        
        protected override void Process()
        {
            // The status is set before sending, so progress reports this step during the SNMP
            // reads.
            ScannerProcessors.SetScannerStatus(ScannerState.ReadSnmp);
            ScannerProcessors.SetCommunicationPhase(ScannerSpeed.Fast);
            // The handler is subscribed before the request, so a completion raised during the call
            // is still handled.
            ScannerProcessors.SnmpProcessor.CommunicationFinished += CommunicationFinished;
            // Details are read only for the devices in deviceRange, not for the whole network.
            ScannerProcessors.SnmpProcessor.ReadDetails(CommunicationFilter, deviceRange);
        }

        /// <summary>
        /// Stop current phase and endless cycle.
        /// </summary>
        public override void Stop()
        {
            // Unsubscribing on stop keeps a late SNMP completion from restarting the chain.
            ScannerProcessors.SnmpProcessor.CommunicationFinished -= CommunicationFinished;
            NextPhase.Stop();
        }

        /// <summary>
        /// Validates if scanner cycle is correct.
        /// </summary>
        /// <param name="previousPhases">Previous phases to validate.</param>
        /// <exception cref="System.NullReferenceException">Is thrown, if the next phase is null, because the stopped phase has to be the first and the
        /// last phase in the scanner cycle.</exception>
        /// <exception cref="System.ArgumentException">Is thrown, if previous phases of the phase contain this instance of phase to prevent mistake
        /// when multiple instances of the same phase type are in the scanner cycle or if the list of previous phases does not contain ReadTopologyPhase.</exception>
        public override void Validate(List<IScannerDomainPhase> previousPhases)
        {
            if (NextPhase == null)
            {
                throw new NullReferenceException("ReadDetailsPhase NextPhase is null. Phases do not form circle. It has to start with stopped phase and end with stopped phase.");
            }

            // Each instance may appear once. A repeat means the same object sits twice in the
            // cycle.
            if (previousPhases.Contains(this))
            {
                throw new ArgumentException("This instance of ReadDetailsPhase was already added. There is duplication of phase object instances in the factory.");
            }

            // Details depend on topology, so a ReadTopologyPhase of exactly that type must come
            // earlier in the cycle.
            if (!previousPhases.Any(p => p.GetType() == typeof(ReadTopologyPhase)))
            {
                throw new ArgumentException("Prerequisities for ReadDetailsPhase are not met. Previous phases do not contain ReadTopologyPhase.");
            }


            // The phase is added before recursing, so later phases see it among their
            // prerequisites.
            previousPhases.Add(this);
            NextPhase.Validate(previousPhases);
        }

        /// <summary>
        /// This handler runs when the SNMP processor reports completion, and it moves on to the
        /// next phase.
        /// </summary>
        private void CommunicationFinished(object sender, EventArgs e)
        {
            Finish();
        }
    }
}
