/*
 * Adds one fixed submodule, with the configured subslot and submodule ident numbers, to a module
 * whose parsed module ident number equals the configured one.
 */
using System;
using System.Linq;
using Dorroro.Domain.TopologyUtils.SubmoduleSelection.Domain;
using Dorroro.Gsdml.Extensions;

namespace Dorroro.Domain.TopologyUtils.SubmoduleSelection.Selectors
{
    public class ModuleSubmoduleSelector : SubmoduleSelector
    {
        private int moduleIdentNumber;
        private int submoduleIdentNumber;
        private int subslotNumber;

        public ModuleSubmoduleSelector(int moduleIdentNumber, int subslotNumber, int submoduleIdentNumber)
        {
            this.moduleIdentNumber = moduleIdentNumber;
            this.subslotNumber = subslotNumber;
            this.submoduleIdentNumber = submoduleIdentNumber;
        }

        public override void Handle(IModule module)
        {
            module.Submodules.Add(new Submodule
            {
                SubslotNumber = this.subslotNumber,
                SubmoduleIdentNumber = this.submoduleIdentNumber
            });
        }

        public override bool IsValid(IModule module)
        {
            // Only a module with no submodules yet qualifies, so once Handle has added one, the
            // same module is not accepted again. A null or empty ident string is rejected before
            // it is parsed.
            return !module.Submodules.Any() && !string.IsNullOrEmpty(module.ModuleIdentNumber) && module.ModuleIdentNumber.ParseModuleIdentNumber().Equals(this.moduleIdentNumber);
        }
    }
}
