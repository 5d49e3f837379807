/*
 * Classifies a module by its category text alone. IsValid matches when the given category contains
 * the configured substring, and Handle then assigns the configured ModuleCategory.
 */
using Dorroro.Core.Gsdml.Domain;
using Dorroro.Domain;
using Velteza.Gsdml.Domain;

namespace Dorroro.Core.Gsdml.Classifiers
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

        /// <inheritdoc />
        public override bool IsValid(IModule module, string category)
        {
            // This is a case-sensitive ordinal substring test, and the module argument plays no
            // part in it.
            return category.Contains(categoryString);
        }

        /// <inheritdoc />
        public override void Handle(IModule module)
        {
            module.Category = category;
        }
    }
}
