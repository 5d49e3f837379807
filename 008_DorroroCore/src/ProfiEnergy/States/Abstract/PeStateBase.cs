/*
 * Base for states that talk to a device through a communication manager that other states share.
 * Each request gets a new ticket, and the handlers ignore any event whose ticket differs, so
 * responses to other requests are dropped. Handlers are removed before a result is dispatched, so
 * each registration handles at most one event. An exception thrown by a subclass handler is logged
 * and turns into a move to EndState.
 */
using System;
using Dorroro.Core.ProfiEnergy.Domain;
using Common = Dorroro.Common;
using Logging = Dorroro.Common.Logging;

namespace Dorroro.Core.ProfiEnergy.States.Abstract
{
    internal abstract class PeStateBase : PePlainStateBase
    {
        protected readonly Common.Interfaces.ICommunicationManager CommunicationManager;
        protected Common.CommunicationManager.CommunicationTicket Ticket;

        protected PeStateBase(Common.Interfaces.ICommunicationManager communicationManager)
        {
            CommunicationManager = communicationManager ?? throw new ArgumentNullException("communicationManager");
        }

        protected void PrepareCommunicationManager()
        {
            // A new ticket per request keeps a late response to an earlier request from being
            // taken for this one.
            Ticket = new Common.CommunicationManager.CommunicationTicket();
            RegisterHandlers();
        }

        public override void Cancel(PeContext peContext)
        {
            IsCancelled = true;
            UnRegisterHandlers();
            // Goes through the context directly, because TransitionToState is now blocked by
            // IsCancelled.
            peContext.TransitionToState<Concrete.EndState>();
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

        private void OnCommunicationFinished(object sender, Common.Events.CommunicationFinishedEventArgs e)
        {
            if (e.Ticket != Ticket) { return; }

            // Removed first, so a state that registers again inside its handler, as a retry does,
            // does not end up with duplicate subscriptions.
            UnRegisterHandlers();

            try
            {
                CommunicationFinished(e);
            }
            catch (Exception exception)
            {
                Logging.DorroroLogger.Debug(exception);
                TransitionToState<Concrete.EndState>();
            }
        }

        private void OnCommunicationFailure(object sender, Common.Events.CommunicationFailureEventArgs e)
        {
            if (e.Ticket != Ticket) { return; }

            UnRegisterHandlers();

            try
            {
                CommunicationFailed(e);
            }
            catch (Exception exception)
            {
                Logging.DorroroLogger.Debug(exception);
                TransitionToState<Concrete.EndState>();
            }
        }

        public abstract void CommunicationFinished(Common.Events.CommunicationFinishedEventArgs e);
        public abstract void CommunicationFailed(Common.Events.CommunicationFailureEventArgs e);
    }
}
