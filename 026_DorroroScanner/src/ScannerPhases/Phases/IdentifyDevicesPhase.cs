/*
 * Runs the DCP device identification step of a phase ring. Process sets the Identify status at
 * fast speed, hooks the DCP processor's CommunicationFinished event and calls IdentifyDevices,
 * which takes no filter here. The event leads to Finish, which unhooks and starts the next phase.
 * Stop unhooks and forwards the stop, and Validate checks ring shape and prerequisites before
 * handing the check on.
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
  /// This class represent communication ongoing from DcpProcessor IdentifyDevices method.
  /// </summary>
  public class IdentifyDevicesPhase : Dorroro.Scanner.ScannerPhases.Domain.ScannerPhase
  {
    public IdentifyDevicesPhase(IScannerProcessors scannerProcessors)
      : base(scannerProcessors)
    {
    }

    public override void Finish()
    {
      ScannerProcessors.DcpProcessor.CommunicationFinished -= CommunicationFinished;
      NextPhase.Start();
    }

    protected override void Process()
    {
      ScannerProcessors.SetScannerStatus(ScannerState.Identify);
      ScannerProcessors.SetCommunicationPhase(ScannerSpeed.Fast);
      ScannerProcessors.DcpProcessor.CommunicationFinished += CommunicationFinished;
      ScannerProcessors.DcpProcessor.IdentifyDevices();
    }

    public override void Stop()
    {
      ScannerProcessors.DcpProcessor.CommunicationFinished -= CommunicationFinished;

      NextPhase.Stop();
    }

    public override void Validate(List<IScannerDomainPhase> previousPhases)
    {
      if (NextPhase == null)
      {
        throw new NullReferenceException(
          "IdentifyDevicesPhase NextPhase is null. Phases do not form circle. It has to start with stopped phase and end with stopped phase.");
      }

      if (previousPhases.Contains(this))
      {
        throw new ArgumentException(
          "This instance of IdentifyDevicesPhase was already added. There is duplication of phase object instances in the factory.");
      }

      // Requires a StoppedPhase anywhere earlier in the list, matched by exact type; when this
      // phase directly follows the ring's stopped phase, the list already holds it.
      if (previousPhases.Any(p => p.GetType() == typeof(StoppedPhase)) == false)
      {
        throw new ArgumentException(
          "Prerequisities for IdentifyDevicesPhase are not met. Previous phases do not contain StoppedPhase.");
      }

      // The list grows as validation walks the ring, so each later phase sees every phase
      // validated before it.
      previousPhases.Add(this);
      NextPhase.Validate(previousPhases);
    }

    private void CommunicationFinished(object sender, EventArgs e)
    {
      Finish();
    }
  }
}
