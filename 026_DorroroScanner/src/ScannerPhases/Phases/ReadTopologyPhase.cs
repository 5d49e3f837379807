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
    /// Scanner phase for reading LLDP topology data from SNMP records.
    /// </summary>
    public class ReadTopologyPhase : ScannerPhase
    {
        /// <summary>
        /// This field holds the device set passed in at construction and is handed unchanged to
        /// every ReadTopology call.
        /// </summary>
        private SnmpActiveDevices activeDevices;

        /// <summary>
        /// Creates instance of ReadTopologyPhase.
        /// </summary>
        /// <param name="scannerProcessors">Scanner processors available to the phase.</param>
        /// <param name="activeDevices">Devices to read topology from.</param>
        public ReadTopologyPhase(IScannerProcessors scannerProcessors, SnmpActiveDevices activeDevices)
            : base(scannerProcessors)
        {
            this.activeDevices = activeDevices;
        }

        /// <summary>
        /// Finishes processing and starts next phase.
        /// </summary>
        public override void Finish()
        {
            // The handler is removed first, so another completion from the shared SNMP processor
            // cannot finish this phase twice.
            ScannerProcessors.SnmpProcessor.CommunicationFinished -= CommunicationFinished;
            NextPhase.Start();
        }

        /// <summary>
        /// Processes current phase.
        /// </summary>        
        protected override void Process()
        {            
            // This phase reports the IdentifyDevices status rather than a topology state of its
            // own, so progress keeps showing device identification during this step.
            ScannerProcessors.SetScannerStatus(ScannerState.IdentifyDevices);
            ScannerProcessors.SetCommunicationPhase(ScannerSpeed.Fast);
            // The handler is subscribed before the request, so a completion raised during the call
            // is not lost.
            ScannerProcessors.SnmpProcessor.CommunicationFinished += CommunicationFinished;
            // Topology is read only for the devices held in activeDevices.
            ScannerProcessors.SnmpProcessor.ReadTopology(CommunicationFilter, activeDevices);
        }

        /// <summary>
        /// Stop current phase and endless cycle.
        /// </summary>
        public override void Stop()
        {
            // Unsubscribing on stop keeps a late completion from starting the next phase after the
            // scan has stopped.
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
        /// when multiple instances of the same phase type are in the scanner cycle or if the list of previous phases does not contain IdentifyDevicesPhase.</exception>
        public override void Validate(List<IScannerDomainPhase> previousPhases)
        {
            if (NextPhase == null)
            {
                throw new NullReferenceException("ReadTopologyPhase NextPhase is null. Phases do not form circle. It has to start with stopped phase and end with stopped phase.");
            }

            // A repeated instance means one object was placed twice, and it is rejected before the
            // walk could loop.
            if (previousPhases.Contains(this))
            {
                throw new ArgumentException("This instance of ReadTopologyPhase was already added. There is duplication of phase object instances in the factory.");
            }

            // The type match is exact, so an IdentifyDevicesPhase must come earlier in the cycle
            // than this phase.
            if (!previousPhases.Any(p => p.GetType() == typeof(IdentifyDevicesPhase)))
            {
                throw new ArgumentException("Prerequisities for ReadTopologyPhase are not met. Previous phases do not contain IdentifyDevicesPhase.");
            }

            // The phase is added before recursing, so ReadDetailsPhase further on can find it.
            previousPhases.Add(this);
            NextPhase.Validate(previousPhases);
        }

        /// <summary>
        /// This handler runs when the SNMP processor reports completion, and it moves the cycle on.
        /// </summary>
        private void CommunicationFinished(object sender, EventArgs e)
        {
            Finish();
        }
    }
}
