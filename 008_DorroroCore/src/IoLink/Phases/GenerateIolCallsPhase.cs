/*
 * Builds the IO-Link call phases for a device only when this phase is reached, then links them
 * after itself and starts them.
 */
using Dorroro.Core.IoLink.Factories;
using Dorroro.Core.IoLink.Interfaces;
using Dorroro.Domain;

namespace Dorroro.Core.IoLink.Phases
{
   public class GenerateIolCallsPhase: IIolPhase
   {
      private readonly IolCallPhaseFactory factory;
      private readonly IDevice device;

      public GenerateIolCallsPhase(IDevice device, IolCallPhaseFactory factory)
      {
         this.factory = factory;
         this.device = device;
      }

      public bool CloseConnection
      {
         get;
         set;
      }

      public IIolPhase NextPhase
      {
         get;
         set;
      }

      public IIolPhase RegisterNextPhase(IIolPhase nextPhase)
      {
         if (nextPhase == null)
         {
            throw new System.ArgumentNullException(nameof(nextPhase));
         }

         this.NextPhase = nextPhase;
         return nextPhase;
      }

      public void Progress()
      {
         // Created at progress time, so the calls reflect the device's state as left by the phases
         // that ran before this one.
         var start = this.factory.CreateIolCalls(this.device);
         // Overwrites NextPhase, so any phase registered earlier is no longer reached from here.
         this.RegisterNextPhase(start);

         this.NextPhase.Progress();
      }
   }
}
