/*
 * Final link of the classification chain. IsValid accepts every module, and Handle overwrites the
 * module's name with a resource message and sets its category to Unknown.
 */
using ModulesInterop.CategoryClassification.Domain;


namespace ModulesInterop.CategoryClassification.Classifiers
{
    public class EndModuleCategoryClassifier : ModuleCategoryClassifier
    {
        public override bool IsValid(IoCheckerModule module)
        {
            return true;
        }

        public override void Handle(IoCheckerModule module)
        {
            module.Module.ModuleName = Properties.Resources.Msg_ModuleInterop_CategoryClassifiers_UnknownModule;
            module.Category = IoCheckerModuleCategory.Unknown;
        }
    }
}
