/*
 * Chain link that sets the Power category for modules whose ModuleIdentNumber is in
 * ExtraTreatment.PowerModuleIdentNumbers. Modules not in that list fall through to the next link
 * in the chain.
 */
using System.Linq;

using ModulesInterop.CategoryClassification.Domain;
using Velteza.Scanner.Domain.Utils;
using Dorroro.Utilities;


namespace ModulesInterop.CategoryClassification.Classifiers
{
    public class PowerModuleCategoryClassifier : ModuleCategoryClassifier
    {
        public override bool IsValid(IoCheckerModule module)
        {
            return ExtraTreatment.PowerModuleIdentNumbers.Contains(module.ModuleIdentNumber);
        }

        public override void Handle(IoCheckerModule module)
        {
            module.Category = IoCheckerModuleCategory.Power;
        }

    }
}
