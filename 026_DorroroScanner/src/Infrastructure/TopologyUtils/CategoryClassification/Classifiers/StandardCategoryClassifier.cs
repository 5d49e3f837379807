/*
 * Classifier link that sets a fixed ModuleCategory when the category text passed to Classify
 * contains the configured string; the module's name is not checked.
 */
using Dorroro.Domain;
using Dorroro.Gsdml;
using Dorroro.Scanner.Infrastructure.TopologyUtils.CategoryClassification.Domain;

namespace Dorroro.Scanner.Infrastructure.TopologyUtils.CategoryClassification.Classifiers
{
    public class StandardCategoryClassifier : CategoryClassifier
    {
        private readonly string categoryString;
        private readonly ModuleCategory category;
 
        public StandardCategoryClassifier(string categoryString, ModuleCategory category)
        {
            this.categoryString = categoryString;
            this.category = category;
        }
        public override bool IsValid(IModule module, string category)
        {
            // Ordinal, case-sensitive substring test, e.g. "IO" matches "Digital IO" but not "io".
            return category.Contains(categoryString);
        }

        public override void Handle(IModule module)
        {
            module.Category = this.category;
        }
    }
}
