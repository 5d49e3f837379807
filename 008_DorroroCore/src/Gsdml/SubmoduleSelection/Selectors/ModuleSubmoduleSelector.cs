/*
 * Adds a fixed submodule to a matching module. IsValid requires that the module has no submodules
 * and that its ident, converted with ConvertHexToUInt, equals the configured one. Handle then
 * appends a Submodule with the configured subslot and submodule ident.
 */
using System.Linq;
using Dorroro.Core.Gsdml.SubmoduleSelection.Domain;
using Dorroro.Domain;
using Velteza.Common.Extensions;

namespace Dorroro.Core.Gsdml.SubmoduleSelection.Selectors
{
    public class ModuleSubmoduleSelector : SubmoduleSelector
    {
        private readonly int moduleIdentNumber;
        private readonly int submoduleIdentNumber;
        private readonly int subslotNumber;

        public ModuleSubmoduleSelector(int moduleIdentNumber, int subslotNumber, int submoduleIdentNumber)
        {
            this.moduleIdentNumber = moduleIdentNumber;
            this.subslotNumber = subslotNumber;
            this.submoduleIdentNumber = submoduleIdentNumber;
        }

        public override void Handle(IModule module)
        {
            module.Submodules.Add(new Submodule {
                SubslotNumber = subslotNumber,
                SubmoduleIdentNumber = submoduleIdentNumber
            });
        }

        public override bool IsValid(IModule module)
        {
            // The checks short-circuit, so a null or empty ident never reaches ConvertHexToUInt.
            // After Handle adds a submodule, a second Select on the same module no longer matches
            // here. The int ident is cast to uint so both sides compare as unsigned.
            return !module.Submodules.Any()
                   && !string.IsNullOrEmpty(module.ModuleIdentNumber)
                   && module.ModuleIdentNumber.ConvertHexToUInt().Equals((uint)moduleIdentNumber);
        }
    }
}
