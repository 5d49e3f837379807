/*
 * Base for one step in a chain of phases, where each phase runs one record request against a
 * device. Progress either starts this phase's request or, on a failed result, hands the result
 * straight to the next phase without any communication. A started request gets a fresh ticket and
 * subscribes to the communication manager's events. Only events carrying that ticket are handled,
 * and the handlers unsubscribe before the subclass reacts and passes control on through NextPhase.
 */
using System;
using Dorroro.Common.CommunicationManager;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Core.ProfiEnergy.Interfaces;
using Dorroro.Domain;
using Velteza.Common.Base;

namespace Dorroro.Core.ProfiEnergy.Domain
{
    internal abstract class PePhaseBase : IPePhase
    {
        internal ICommunicationManager CommunicationManager
        {
            get;
        }

        public IPePhase NextPhase
        {
            get;
            private set;
        }

        protected CommunicationTicket Ticket;

        protected PePhaseBase(ICommunicationManager communicationManager)
        {
            CommunicationManager = communicationManager ?? throw new ArgumentNullException(nameof(communicationManager));
        }

        public virtual void Progress(Result result, IDevice device)
        {
            if (result.IsSuccess)
            {
                Ticket = new CommunicationTicket();
                RegisterHandlers();
                Process(device);
            }
            else
            {
                // A failure travels down the chain this way, so RegisterNextPhase must have been
                // called before a failure reaches this phase.
                NextPhase.Progress(result, device);
            }
        }

        /// <summary>
        /// Returns the phase it was given, so a chain can be built by calling RegisterNextPhase on
        /// each returned phase in turn.
        /// </summary>
        public IPePhase RegisterNextPhase(IPePhase nextPhase) =>
            NextPhase = nextPhase ?? throw new ArgumentNullException(nameof(nextPhase));

        public abstract void Process(IDevice device);
        public abstract void CommunicationFinished(CommunicationFinishedEventArgs e);
        public abstract void CommunicationFailed(CommunicationFailureEventArgs e);

        private void OnCommunicationFinished(object sender, CommunicationFinishedEventArgs e)
        {
            // Other requests on the shared communication manager raise the same events; the ticket
            // check keeps them from finishing this phase.
            if (e.Ticket != Ticket) return;
            // Unsubscribing before the subclass runs matters because the subclass may call
            // Progress again, which subscribes anew; otherwise every retry would add another pair
            // of handlers.
            UnRegisterHandlers();
            CommunicationFinished(e);
        }

        private void OnCommunicationFailure(object sender, CommunicationFailureEventArgs e)
        {
            if (e.Ticket != Ticket) return;
            UnRegisterHandlers();
            CommunicationFailed(e);
        }

        protected void RegisterHandlers()
        {
            CommunicationManager.CommunicationFailure += OnCommunicationFailure;
            CommunicationManager.CommunicationFinished += OnCommunicationFinished;
        }

        protected void UnRegisterHandlers()
        {
            CommunicationManager.CommunicationFailure -= OnCommunicationFailure;
            CommunicationManager.CommunicationFinished -= OnCommunicationFinished;
        }
    }
}
