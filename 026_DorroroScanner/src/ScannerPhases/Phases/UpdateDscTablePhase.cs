/*
 * Runs the DSC table update step through the ARP processor. Process sets the UpdateDSCtable status
 * at fast speed, hooks the processor's completion event and calls UpdateDscTable with the phase's
 * filter. Completion leads to Finish, which unhooks and starts the next phase, and Stop unhooks
 * and forwards the stop around the ring. Validate enforces two separate prerequisites before
 * passing the check on.
 */
using Dorroro.Scanner.Infrastructure;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorroro.Scanner.ScannerPhases.Phases
{
  /// <summary>
  /// This class process ARP reply messages. 
  /// </summary>
  public class UpdateDscTablePhase : Dorroro.Scanner.ScannerPhases.Domain.ScannerPhase
  {
    public UpdateDscTablePhase(IScannerProcessors scannerProcessors)
      : base(scannerProcessors)
    {
    }

    public override void Finish()
    {
      ScannerProcessors.ArpProcessor.CommunicationFinished -= CommunicationFinished;
      NextPhase.Start();
    }

    protected override void Process()
    {
      ScannerProcessors.SetScannerStatus(ScannerState.UpdateDSCtable);
      ScannerProcessors.SetCommunicationPhase(ScannerSpeed.Fast);
      ScannerProcessors.ArpProcessor.CommunicationFinished += CommunicationFinished;
      ScannerProcessors.ArpProcessor.UpdateDscTable(CommunicationFilter);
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
        throw new NullReferenceException(
          "UpdateDscTablePhase NextPhase is null. Phases do not form circle. It has to start with stopped phase and end with stopped phase.");
      }

      // Seeing the same instance twice means the factory reused one object at two places in the
      // ring.
      if (previousPhases.Contains(this))
      {
        throw new ArgumentException(
          "This instance of UpdateDscTablePhase was already added. There is duplication of phase object instances in the factory.");
      }

      // First prerequisite: a StoppedPhase must appear earlier in the list.
      if (previousPhases.Any(p => p.GetType() == typeof(StoppedPhase)) == false)
      {
        throw new ArgumentException(
          "Prerequisities for UpdateDscTablePhase are not met. Previous phases do not contain StoppedPhase.");
      }

      // Second prerequisite, checked independently: an IdentifyDevicesPhase or
      // IdentifySubnetIpRangeDevicesPhase must also appear earlier. A list of [StoppedPhase] alone
      // passes the first check and throws here.
      if (previousPhases.Any(p => p.GetType() == typeof(IdentifyDevicesPhase) || p.GetType() == typeof(IdentifySubnetIpRangeDevicesPhase)) == false)
      {
        throw new ArgumentException(
          "Prerequisities for UpdateDscTablePhase are not met. Previous phases do not contain IdentifyDevicesPhase.");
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
