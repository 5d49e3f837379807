/*
 * Builds the submodule selector chain: one ModuleSubmoduleSelector for module ident 0x010FCD00,
 * followed by EndSubmoduleSelector for every module it rejects.
 */
using Dorroro.Core.Gsdml.SubmoduleSelection.Domain;
using Dorroro.Core.Gsdml.SubmoduleSelection.Selectors;

namespace Dorroro.Core.Gsdml.SubmoduleSelection.Factory
{
    public class SubmoduleSelectorFactory
    {
        public ISubmoduleSelector Create()
        {
            // The arguments follow the constructor's order: module ident, subslot 1, then
            // submodule ident 0x02040507.
            var moduleSubmoduleSelector = new ModuleSubmoduleSelector(0x010FCD00, 1, 0x02040507);
            moduleSubmoduleSelector.RegisterNextSelector(new EndSubmoduleSelector());

            return moduleSubmoduleSelector;
        }
    }
}
