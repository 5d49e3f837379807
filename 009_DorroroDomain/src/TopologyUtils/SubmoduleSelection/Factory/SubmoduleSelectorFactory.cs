/*
 * Builds the submodule selection chain: one ModuleSubmoduleSelector for a single module ident
 * number, followed by an EndSubmoduleSelector, so modules that don't match pass through unchanged.
 */
using Dorroro.Domain.TopologyUtils.SubmoduleSelection.Domain;
using Dorroro.Domain.TopologyUtils.SubmoduleSelection.Selectors;

namespace Dorroro.Domain.TopologyUtils.SubmoduleSelection.Factory
{
    public class SubmoduleSelectorFactory
    {
        public ISubmoduleSelector Create()
        {
            var interfaceSubmoduleSelector = new ModuleSubmoduleSelector(moduleIdentNumber: 17812736, subslotNumber: 1, submoduleIdentNumber: 33817863);

            interfaceSubmoduleSelector.RegisterNextSelector(new EndSubmoduleSelector());

            return interfaceSubmoduleSelector;
        }
    }
}
