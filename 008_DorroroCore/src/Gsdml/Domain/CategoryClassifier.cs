/*
 * Runs modules through a chain of classifiers: Classify gives the category to each link's IsValid
 * in turn and calls Handle on the first that accepts, then passes the subcategory down that link's
 * sub-chain. Both Register methods return their argument so factories can append links by chaining
 * calls.
 */
using Dorroro.Domain;

namespace Dorroro.Core.Gsdml.Domain
{
    public abstract class CategoryClassifier : ICategoryClassifier
    {

        protected CategoryClassifier()
        {
        }

        public ICategoryClassifier NextClassifier { get; private set; }
        public ICategoryClassifier SubClassifier { get; private set; }

        public ICategoryClassifier RegisterNextClassifier(ICategoryClassifier nextClassifier)
        {
            NextClassifier = nextClassifier;
            return nextClassifier;
        }

        public ICategoryClassifier RegisterSubClassifier(ICategoryClassifier subClassifier)
        {
            SubClassifier = subClassifier;
            return subClassifier;
        }

        public void Classify(IModule module, string category, string subCategory = "")
        {
            if (IsValid(module, category)) {
                Handle(module);

                // The sub-chain sees the subcategory as its category and an empty subcategory
                // below it.
                if (SubClassifier != null)
                    SubClassifier.Classify(module, subCategory, "");
            } else {
                // NextClassifier is called without a null check, so each chain must end in a link
                // that accepts, such as EndCategoryClassifier.
                NextClassifier.Classify(module, category, subCategory);
            }
        } 

        public abstract bool IsValid(IModule module, string category);
        public abstract void Handle(IModule module);
    }
}
