/*
 * Requests the device's IO-Link master port configuration records. On success it continues its own
 * chain; on failure it abandons that chain and starts the factory's new-implementation phase chain
 * instead.
 */
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Core.IoLink.Domain;
using Dorroro.Core.IoLink.Factories;
using Dorroro.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Core.IoLink.Phases
{
   internal class IolPortConfigurationReadPhase: IolPhaseBase
   {
      private readonly IolCallPhaseFactory factory;

      public IolPortConfigurationReadPhase(ICommunicationManager cm, IDevice device, IModule module, IolCallPhaseFactory factory)
         : base(cm, device, module)
      {
         this.factory = factory;
      }

      public override void Process()
      {
         this.cm.GetIoLinkMasterPortConfigurationRecords(this.ticket, this.device);
      }

      public override void CommunicationFinished(CommunicationFinishedEventArgs e)
      {
         this.NextPhase.Progress();
      }

      public override void CommunicationFailed(CommunicationFailureEventArgs e)
      {
         // This chain's NextPhase is not progressed here, so only the new chain continues.
         var start = this.factory.CreateNewIoLinkPhases(this.device);
         start.Progress();
      }
   }
}
