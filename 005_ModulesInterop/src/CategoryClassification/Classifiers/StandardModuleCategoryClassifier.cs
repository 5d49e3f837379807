/*
 * Reusable chain link that maps one descriptive category to one checker category. The pair is
 * fixed at construction, IsValid compares the module's Module.Category with the stored value, and
 * Handle writes the stored checker category.
 */
using ModulesInterop.CategoryClassification.Domain;
using Dorroro.Domain.Gsdml;
using Velteza.Gsdml.Domain;
using Velteza.Scanner.Domain.Utils;


namespace ModulesInterop.CategoryClassification.Classifiers
{
    public class StandardModuleCategoryClassifier : ModuleCategoryClassifier
    {
        private ModuleCategory moduleCategory;
        private IoCheckerModuleCategory ioCategory;


        public StandardModuleCategoryClassifier(ModuleCategory moduleCategory, IoCheckerModuleCategory ioCategory)
        {
            this.moduleCategory = moduleCategory;
            this.ioCategory = ioCategory;
        }


        /// <summary>
        /// Reads module.Module, so that property must be non-null by the time the module reaches
        /// this link; a null there throws.
        /// </summary>
        public override bool IsValid(IoCheckerModule module)
        {
            return module.Module.Category.Equals(moduleCategory);
        }

        public override void Handle(IoCheckerModule module)
        {
            module.Category = ioCategory;
        }
    }
}
