/*
 * Terminates a selector chain: it accepts every module and leaves it untouched, so Select never
 * reaches an unset NextSelector.
 */
using Dorroro.Domain.TopologyUtils.SubmoduleSelection.Domain;

namespace Dorroro.Domain.TopologyUtils.SubmoduleSelection.Selectors
{
    public class EndSubmoduleSelector : SubmoduleSelector
    {
        public override void Handle(IModule module)
        {

        }

        public override bool IsValid(IModule module)
        {
            return true;
        }
    }
}
