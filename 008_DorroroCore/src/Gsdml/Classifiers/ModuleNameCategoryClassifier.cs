using Dorroro.Core.Gsdml.Domain;
using Dorroro.Domain;
using Velteza.Gsdml.Domain;

namespace Dorroro.Core.Gsdml.Classifiers
{
    /// <summary>
    /// Helps to classify a <see cref="IModule"/>. If string is part of the category or of the module name the
    /// module will be classified by the given <see cref="ModuleCategory"/>
    /// </summary>
    public class ModuleNameCategoryClassifier : CategoryClassifier
    {
        private readonly string categoryString;

        private readonly ModuleCategory category;

        /// <summary>
        /// String that is part of the module name
        /// </summary>
        private readonly string moduleNameString;

        /// <summary>
        /// The name fragment comes first and the category fragment second, which is the reverse of
        /// the field order.
        /// </summary>
        public ModuleNameCategoryClassifier(string moduleNameString, string categoryString, ModuleCategory category)
        {
            this.moduleNameString = moduleNameString;
            this.categoryString = categoryString;
            this.category = category;
        }

        /// <inheritdoc />
        public override bool IsValid(IModule module, string category)
        {
            // Either match is enough. Contains is ordinal and case-sensitive, and a null category
            // or module name throws. So "IO" in "Digital IO" matches, but "io" does not.
            return category.Contains(categoryString) || module.ModuleName.Contains(moduleNameString);
        }

        /// <inheritdoc />
        public override void Handle(IModule module)
        {
            // Replaces any category already set on the module, so the classifier run last decides.
            module.Category = category;
        }
    }
}
