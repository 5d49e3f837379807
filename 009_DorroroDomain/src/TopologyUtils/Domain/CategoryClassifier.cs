/*
 * Defines a two-link chain for assigning module categories. The next classifier is tried when this
 * one rejects the category text, and the sub-classifier refines a match using the sub-category
 * text. Both register methods return their argument, so fluent calls build a list in which each
 * call links onto the node just added.
 */
namespace Dorroro.Domain.TopologyUtils.Domain
{
    public interface ICategoryClassifier
    {
        ICategoryClassifier NextClassifier { get; }
        ICategoryClassifier SubClassifier { get; }

        ICategoryClassifier RegisterNextClassifier(ICategoryClassifier nextClassifier);
        ICategoryClassifier RegisterSubClassifier(ICategoryClassifier subClassifier);

        bool IsValid(IModule module, string category);
        void Classify(IModule module, string category, string subCategory = "");
        void Handle(IModule module);
    }

    public abstract class CategoryClassifier : ICategoryClassifier
    {
        public abstract bool IsValid(IModule module, string category);
        public abstract void Handle(IModule module);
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

        /// <summary>
        /// Handle runs before the sub-chain, so a matching sub-classifier overwrites the category
        /// set here; the sub-chain receives subCategory as its own category text.
        /// </summary>
        public void Classify(IModule module, string category, string subCategory = "")
        {
            if (IsValid(module, category))
            {
                Handle(module);

                if (SubClassifier != null)
                {
                    SubClassifier.Classify(module, subCategory);
                }
            }
            else
            {
                // Every rejecting path needs a NextClassifier, so each chain ends in
                // EndCategoryClassifier, which accepts anything and changes nothing.
                NextClassifier.Classify(module, category, subCategory);
            }
        }
    }
}

namespace Dorroro.Domain.TopologyUtils.Classifiers
{
    using Dorroro.Domain.TopologyUtils.Domain;

    public class EndCategoryClassifier : CategoryClassifier
    {
        public override bool IsValid(IModule module, string category) => true;

        public override void Handle(IModule module)
        {
        }
    }
}
