/*
 * Runs the ICMP discovery step. Process sets the SearchingIcmp status at fast speed, hooks the
 * ICMP processor's completion event and calls DiscoverUnknownDevicesInRange. The event leads to
 * Finish, which unhooks and starts the next phase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorroro.Scanner.Infrastructure;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.ScannerPhases.Phases
{
  /// <summary>
  /// This class process ICMP reply messages.
  /// </summary>
  public class IdentifyIcmpDevicesPhase : Dorroro.Scanner.ScannerPhases.Domain.ScannerPhase
  {
    public IdentifyIcmpDevicesPhase(IScannerProcessors scannerProcessors)
      : base(scannerProcessors)
    {
    }

    public override void Finish()
    {
      // Unhooking before starting the next phase stops a later Process run from leaving two
      // handlers attached.
      ScannerProcessors.IcmpProcessor.CommunicationFinished -= CommunicationFinished;
      NextPhase.Start();
    }

    protected override void Process()
    {
      ScannerProcessors.SetScannerStatus(ScannerState.SearchingIcmp);
      ScannerProcessors.SetCommunicationPhase(ScannerSpeed.Fast);
      ScannerProcessors.IcmpProcessor.CommunicationFinished += CommunicationFinished;
      ScannerProcessors.IcmpProcessor.DiscoverUnknownDevicesInRange();
    }

    public override void Stop()
    {
      ScannerProcessors.IcmpProcessor.CommunicationFinished -= CommunicationFinished;
      // Besides unhooking, stopping calls Refresh on the ICMP processor before the stop moves on;
      // among these phases it is the only Stop that touches its processor beyond the event.
      ScannerProcessors.IcmpProcessor.Refresh();

      NextPhase.Stop();
    }

    public override void Validate(List<IScannerDomainPhase> previousPhases)
    {
      if (NextPhase == null)
      {
        throw new NullReferenceException(
          "IdentifyIcmpDevicesPhase NextPhase is null. Phases do not form circle. It has to start with stopped phase and end with stopped phase.");
      }

      // Only a StoppedPhase earlier in the list is required, matched by exact type.
      if (previousPhases.Any(p => p.GetType() == typeof(StoppedPhase)) == false)
      {
        throw new ArgumentException(
          "Prerequisities for IdentifyIcmpDevicesPhase are not met. Previous phases do not contain StoppedPhase.");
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
