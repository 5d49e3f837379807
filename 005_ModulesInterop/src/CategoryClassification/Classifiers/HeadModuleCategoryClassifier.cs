/*
 * Chain link that claims any module whose IsHead flag is set and gives it the Head category. It is
 * the first link in the factory's chain, so this test wins over every other.
 */
using ModulesInterop.CategoryClassification.Domain;
using Dorroro.Domain.Gsdml;
using Velteza.Gsdml.Domain;
using Velteza.Scanner.Domain.Utils;
using Dorroro.IoModuleRanges;
using Dorroro.Utilities;


namespace ModulesInterop.CategoryClassification.Classifiers
{
    public class HeadModuleCategoryClassifier : ModuleCategoryClassifier
    {
        public override bool IsValid(IoCheckerModule module)
        {
            return module.IsHead;
        }

        public override void Handle(IoCheckerModule module)
        {
            module.Category = IoCheckerModuleCategory.Head;
        }
    }
}
