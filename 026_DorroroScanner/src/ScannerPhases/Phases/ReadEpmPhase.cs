/*
 * Runs the EPM lookup step. Process sets the ReadEpm status at fast speed, hooks the EPM
 * processor's completion event and sends lookup requests limited by the phase's
 * CommunicationFilter. Completion leads to Finish, which unhooks and starts the next phase, and
 * Stop unhooks and forwards the stop. Validate accepts any of three identification phase types as
 * the prerequisite, so this phase can follow DCP, IP-forwarding or subnet-range identification.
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
  /// This class processes EPM lookup messages.
  /// </summary>
  public class ReadEpmPhase : Dorroro.Scanner.ScannerPhases.Domain.ScannerPhase
  {
    public ReadEpmPhase(IScannerProcessors scannerProcessors)
      : base(scannerProcessors)
    {
    }

    public override void Finish()
    {
      ScannerProcessors.EpmProcessor.CommunicationFinished -= CommunicationFinished;
      NextPhase.Start();
    }

    protected override void Process()
    {
      ScannerProcessors.SetScannerStatus(ScannerState.ReadEpm);
      ScannerProcessors.SetCommunicationPhase(ScannerSpeed.Fast);
      // Hooked before the requests go out, so a completion raised during SendLookupRequests still
      // reaches Finish.
      ScannerProcessors.EpmProcessor.CommunicationFinished += CommunicationFinished;
      ScannerProcessors.EpmProcessor.SendLookupRequests(CommunicationFilter);
    }

    public override void Stop()
    {
      ScannerProcessors.EpmProcessor.CommunicationFinished -= CommunicationFinished;

      NextPhase.Stop();
    }

    public override void Validate(List<IScannerDomainPhase> previousPhases)
    {
      if (NextPhase == null)
      {
        throw new NullReferenceException(
          "ReadEpmPhase NextPhase is null. Phases do not form circle. It has to start with stopped phase and end with stopped phase.");
      }

      if (previousPhases.Contains(this))
      {
        throw new ArgumentException(
          "This instance of ReadEpmPhase was already added. There is duplication of phase object instances in the factory.");
      }

      // One match is enough: a ring whose only identification phase is
      // IdentifySubnetIpRangeDevicesPhase passes, and a ring with none of the three throws.
      if (previousPhases.Any(p =>
            p.GetType() == typeof(IdentifyDevicesPhase)
            || p.GetType() == typeof(IdentifyIpForwardingDevicesPhase)
            || p.GetType() == typeof(IdentifySubnetIpRangeDevicesPhase)) == false)

      {
        throw new ArgumentException(
          "Prerequisities for ReadEpmPhase are not met. Previous phases do not contain IdentifyDevicesPhase.");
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
