/*
 * Chain link that sets the IOLinkMaster category when the module's ModuleIdentNumber is in
 * ExtraTreatment.IoLinkMasterModuleIdentNumbers. Listed modules are therefore classified by ident
 * number before their descriptive category is looked at.
 */
using System.Linq;

using ModulesInterop.CategoryClassification.Domain;
using Velteza.Scanner.Domain.Utils;
using Dorroro.Utilities;


namespace ModulesInterop.CategoryClassification.Classifiers
{
    public class IoLinkMasterModuleCategoryClassifier : ModuleCategoryClassifier
    {
        public override bool IsValid(IoCheckerModule module)
        {
            return ExtraTreatment.IoLinkMasterModuleIdentNumbers.Contains(module.ModuleIdentNumber);
        }

        public override void Handle(IoCheckerModule module)
        {
            module.Category = IoCheckerModuleCategory.IOLinkMaster;
        }
    }
}
