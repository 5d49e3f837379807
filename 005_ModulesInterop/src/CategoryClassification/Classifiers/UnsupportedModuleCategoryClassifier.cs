/*
 * Chain link that marks a module Unsupported when its ModuleIdentNumber is in
 * ExtraTreatment.UnsupportedModuleIdentNumbers. It is second in the factory's chain, so it
 * overrides whatever descriptive category the module carries.
 */
using System.Linq;

using ModulesInterop.CategoryClassification.Domain;
using Velteza.Scanner.Domain.Utils;
using Dorroro.Utilities;


namespace ModulesInterop.CategoryClassification.Classifiers
{
    public class UnsupportedModuleCategoryClassifier : ModuleCategoryClassifier
    {
        public override bool IsValid(IoCheckerModule module)
        {
            return ExtraTreatment.UnsupportedModuleIdentNumbers.Contains(module.ModuleIdentNumber);
        }

        public override void Handle(IoCheckerModule module)
        {
            module.Category = IoCheckerModuleCategory.Unsupported;
        }
    }
}
