/*
 * Classifier link that sets a fixed ModuleCategory when either the category text or the module's
 * name contains the configured string.
 */
using Dorroro.Domain;
using Dorroro.Gsdml;
using Dorroro.Scanner.Infrastructure.TopologyUtils.CategoryClassification.Domain;

namespace Dorroro.Scanner.Infrastructure.TopologyUtils.CategoryClassification.Classifiers
{
    public class ModuleNameCategoryClassifier : CategoryClassifier
    {
        private readonly string categoryString;
        private readonly ModuleCategory category;
        private readonly string moduleNameString;

        public ModuleNameCategoryClassifier(string moduleNameString, string categoryString, ModuleCategory category)
        {
            this.moduleNameString = moduleNameString;
            this.categoryString = categoryString;
            this.category = category;
        }

        public override bool IsValid(IModule module, string category)
        {
            // Both are ordinal, case-sensitive substring tests. A name match alone is enough, so a
            // module whose category text lacks categoryString is still claimed here.
            return category.Contains(categoryString) || module.ModuleName.Contains(moduleNameString);
        }

        public override void Handle(IModule module)
        {
            module.Category = this.category;
        }
    }
}
