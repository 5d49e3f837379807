/*
 * Ends a submodule selector chain: IsValid accepts every module and Handle does nothing, so
 * rejected modules pass through unchanged.
 */
using Dorroro.Core.Gsdml.SubmoduleSelection.Domain;
using Dorroro.Domain;

namespace Dorroro.Core.Gsdml.SubmoduleSelection.Selectors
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
