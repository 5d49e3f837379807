/*
 * Assigns a fixed category when the category text contains one configured string or the module
 * name contains the other; a match on either alone is enough.
 */
using Dorroro.Domain.TopologyUtils.Domain;
using Velteza.Gsdml.Domain;

namespace Dorroro.Domain.TopologyUtils.Classifiers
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

        /// <summary>
        /// The category parameter shadows the field, so this test reads the passed-in text while
        /// Handle writes the stored ModuleCategory.
        /// </summary>
        public override bool IsValid(IModule module, string category) => category.Contains(categoryString) || module.ModuleName.Contains(moduleNameString);

        public override void Handle(IModule module) => module.Category = category;
    }
}
