using Dorroro.Domain;

namespace Dorroro.Scanner.Infrastructure.TopologyUtils.CategoryClassification.Domain
{
    /// <summary>
    /// Chain of responsibility: a classifier either handles the module or passes it to
    /// NextClassifier. A handled module may then be refined by SubClassifier using the subcategory.
    /// </summary>
    public abstract class CategoryClassifier : ICategoryClassifier
    {
        public ICategoryClassifier NextClassifier { get; private set; }
        public ICategoryClassifier SubClassifier { get; private set; }

        /// <summary>
        /// Registers given classifier as the next classifier of this instance.
        /// </summary>
        /// <param name="nextClassifier"></param>
        /// <returns>registered classifier which were given by the parameters</returns>
        public ICategoryClassifier RegisterNextClassifier(ICategoryClassifier nextClassifier)
        {
            // Returns the argument so registrations can be chained, e.g.
            // a.RegisterNextClassifier(b).RegisterNextClassifier(c).
            this.NextClassifier = nextClassifier;
            return nextClassifier;
        }

        /// <summary>
        /// Registers given classifier as the sub classifier of this instance.
        /// </summary>
        /// <param name="subClassifier"></param>
        /// <returns>registered classifier which were given by the parameters</returns>
        public ICategoryClassifier RegisterSubClassifier(ICategoryClassifier subClassifier)
        {
            this.SubClassifier = subClassifier;
            return subClassifier;
        }

        /// <summary>
        /// Compares given strings with the classifiers own strings.
        /// </summary>
        /// <param name="module">module which should be classified</param>
        /// <param name="category">category which should be used for comparing</param>
        /// <param name="subCategory">subcategory which should be used for comparing and handling of submodule arrangement</param>
        public void Classify(IModule module, string category, string subCategory = "")
        {
            if (IsValid(module, category))
            {
                this.Handle(module);
                if (SubClassifier != null)
                {
                    // The sub classifier gets the subcategory as its category and an empty
                    // subcategory.
                    this.SubClassifier.Classify(module, subCategory);
                }
            }
            else
            {
                // Every chain must end in a classifier that accepts all modules, such as
                // EndCategoryClassifier, or NextClassifier is null here.
                NextClassifier.Classify(module, category, subCategory);
            }
        }

        public abstract bool IsValid(IModule module, string category);

        public abstract void Handle(IModule module);
    }
}
