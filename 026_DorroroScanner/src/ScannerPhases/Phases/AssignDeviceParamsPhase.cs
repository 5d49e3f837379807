/*
 * Runs the parameter-assignment step of a phase ring. Process marks the scanner as assigning
 * parameters at fast speed, subscribes to the DCP processor's completion event and starts
 * AssignParameters with the phase's filter. When the event fires, Finish detaches the handler and
 * starts the next phase. Stop detaches it and passes the stop on. Validate checks this phase's
 * place in the ring and then forwards the check.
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
  /// This class handles communication from DcpProcessor AssignParameters method.
  /// </summary>
  public class AssignDeviceParamsPhase : Dorroro.Scanner.ScannerPhases.Domain.ScannerPhase
  {
    public AssignDeviceParamsPhase(IScannerProcessors scannerProcessors)
      : base(scannerProcessors)
    {
    }

    public override void Finish()
    {
      // Detaching here keeps handlers from piling up, since each later Process run attaches
      // another one and would otherwise trigger Finish more than once per event.
      ScannerProcessors.DcpProcessor.CommunicationFinished -= CommunicationFinished;
      NextPhase.Start();
    }

    protected override void Process()
    {
      ScannerProcessors.SetScannerStatus(ScannerState.AssigningParameters);
      ScannerProcessors.SetCommunicationPhase(ScannerSpeed.Fast);
      // Subscribing before the call means a completion raised during AssignParameters itself still
      // reaches Finish.
      ScannerProcessors.DcpProcessor.CommunicationFinished += CommunicationFinished;
      ScannerProcessors.DcpProcessor.AssignParameters(CommunicationFilter);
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
          "AssignDeviceParamsPhase NextPhase is null. Phases do not form circle. It has to start with stopped phase and end with stopped phase.");
      }

      if (previousPhases.Contains(this))
      {
        throw new ArgumentException(
          "This instance of AssignDeviceParamsPhase was already added. There is duplication of phase object instances in the factory.");
      }

      // The match is on the exact type: with [StoppedPhase, IdentifyDevicesPhase] already listed
      // this passes, while a subclass of IdentifyDevicesPhase would not count.
      if (previousPhases.Any(p => p.GetType() == typeof(IdentifyDevicesPhase)) == false)
      {
        throw new ArgumentException(
          "Prerequisities for AssignDeviceParamsPhase are not met. Previous phases do not contain IdentifyDevicesPhase.");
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
