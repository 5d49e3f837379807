/*
 * Minimal state base holding the shared context and a cancel flag. Once IsCancelled is set,
 * TransitionToState does nothing, so a cancelled state cannot move the context on.
 */
using Dorroro.Core.ProfiEnergy.Domain;
using Dorroro.Core.ProfiEnergy.Interfaces;

namespace Dorroro.Core.ProfiEnergy.States.Abstract
{
    internal abstract class PePlainStateBase : IPeState
    {
        public bool IsCancelled { get; protected set; }

        public PeContext Context { get; set; }

        public abstract void EnterState(PeContext peContext);

        protected void TransitionToState<T>()
            where T : PeStateBase
        {
            if (!IsCancelled)
            {
                Context.TransitionToState<T>();
            }
        }

        public abstract void Cancel(PeContext peContext);
    }
}
