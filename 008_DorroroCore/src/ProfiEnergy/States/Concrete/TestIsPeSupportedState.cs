/*
 * Routes a new read from the cached flags: a device not yet checked goes to
 * ReadPeIsSupportedState, a device known to be supported skips straight to UpdateArDataState, and
 * any other device ends.
 */
using Dorroro.Common.Interfaces;
using Dorroro.Core.ProfiEnergy.Domain;
using Dorroro.Core.ProfiEnergy.States.Abstract;
using Dorroro.Domain;

namespace Dorroro.Core.ProfiEnergy.States.Concrete
{
    internal class TestIsPeSupportedState : PePlainStateBase
    {
        public override void EnterState(PeContext peContext)
        {
            this.Context = peContext;
            if (!this.Context.Device.ProfiEnergyData.IsProfiEnergyChecked)
            {
                this.TransitionToState<ReadPeIsSupportedState>();
                return;
            }

            if (this.Context.Device.ProfiEnergyData.IsProfiEnergySupported)
            {
                this.TransitionToState<UpdateArDataState>();
                return;
            }

            this.TransitionToState<EndState>();
        }
        /// <inheritdoc/>
        public override void Cancel(PeContext peContext)
        {
            // Uses the passed context rather than this.Context, so a cancel still reaches EndState
            // when EnterState hasn't run yet.
            this.IsCancelled = true;
            peContext.TransitionToState<EndState>();
        }

    }
}
