/*
 * A do-nothing end phase: registering a successor is ignored, NextPhase points back to itself, and
 * Progress returns without acting.
 */
using Dorroro.Core.ProfiEnergy.Interfaces;
using Dorroro.Domain;
using Velteza.Common.Base;

namespace Dorroro.Core.ProfiEnergy.Phases
{
    public class EmptyPhase : IPePhase
    {
        public IPePhase NextPhase => this;

        public IPePhase RegisterNextPhase(IPePhase nextPhase)
        {
            return this;
        }

        public void Progress(Result result, IDevice device)
        {
        }
    }
}
