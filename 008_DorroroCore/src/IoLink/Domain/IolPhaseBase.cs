using System;

using Dorroro.Common.CommunicationManager;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Core.IoLink.Interfaces;
using Dorroro.Domain;

namespace Dorroro.Core.IoLink.Domain
{
   /// <summary>
   /// Base of an IO-Link phase that sends one request for a module of the device and hands on to
   /// NextPhase when its answer or failure comes back.
   /// </summary>
   internal abstract class IolPhaseBase: IIolPhase
   {
      protected readonly ICommunicationManager cm;
      protected readonly IDevice device;
      protected readonly IModule module;
      protected CommunicationTicket ticket;

      protected IolPhaseBase(ICommunicationManager cm, IDevice device, IModule module)
      {
         this.cm = cm ?? throw new ArgumentNullException(nameof(cm));
         this.device = device;
         this.module = module;
      }

      public bool CloseConnection
      {
         get;
         set;
      }

      public IIolPhase NextPhase
      {
         get;
         private set;
      }

      public IIolPhase RegisterNextPhase(IIolPhase nextPhase)
      {
         this.NextPhase = nextPhase ?? throw new ArgumentNullException(nameof(nextPhase));
         return nextPhase;
      }

      /// <summary>
      /// Each request gets its own ticket; answers with another ticket are not this phase's.
      /// </summary>
      public void Progress()
      {
         this.ticket = new CommunicationTicket();
         this.cm.CommunicationFailure += this.OnCommunicationFailure;
         this.cm.CommunicationFinished += this.OnCommunicationFinished;
         this.Process();
      }

      public abstract void Process();
      public abstract void CommunicationFinished(CommunicationFinishedEventArgs e);
      public abstract void CommunicationFailed(CommunicationFailureEventArgs e);

      private void OnCommunicationFinished(object sender, CommunicationFinishedEventArgs e)
      {
         if (e.Ticket != this.ticket) return;
         this.UnRegisterHandlers();
         this.CommunicationFinished(e);
      }

      private void OnCommunicationFailure(object sender, CommunicationFailureEventArgs e)
      {
         if (e.Ticket != this.ticket) return;
         this.UnRegisterHandlers();
         this.CommunicationFailed(e);
      }

      private void UnRegisterHandlers()
      {
         this.cm.CommunicationFailure -= this.OnCommunicationFailure;
         this.cm.CommunicationFinished -= this.OnCommunicationFinished;
      }
   }
}
