/*
 * Chain link that claims a module when its ModuleIdentNumber is in
 * ExtraTreatment.Et200AlSendModuleIdentNumbers and sets its category to Et200AlSend. If the number
 * is not listed, the base class passes the module to the next link.
 */
using System;
using System.Linq;

using ModulesInterop.CategoryClassification.Domain;
using Velteza.Scanner.Domain.Utils;
using Dorroro.Utilities;


namespace ModulesInterop.CategoryClassification.Classifiers
{
    public class Et200AlSendModuleCategoryClassifier : ModuleCategoryClassifier
    {
        public override bool IsValid(IoCheckerModule module)
        {
            return ExtraTreatment.Et200AlSendModuleIdentNumbers.Contains(module.ModuleIdentNumber);
        }

        public override void Handle(IoCheckerModule module)
        {
            module.Category = IoCheckerModuleCategory.Et200AlSend;
        }
    }
}
