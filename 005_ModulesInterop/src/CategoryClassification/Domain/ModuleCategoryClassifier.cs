/*
 * Base class of every classification link. Classify tests this link; on a match it runs Handle and
 * stops, otherwise it hands the module to NextClassifier.
 */
namespace ModulesInterop.CategoryClassification.Domain
{
    public abstract class ModuleCategoryClassifier : IModuleCategoryClassifier
    {
        public IModuleCategoryClassifier NextClassifier { get; private set; }

        public IModuleCategoryClassifier RegisterNextClassifier(IModuleCategoryClassifier nextClassifier)
        {
            NextClassifier = nextClassifier;

            return nextClassifier;
        }


        public void Classify(IoCheckerModule module)
        {
            if (IsValid(module))
            {
                Handle(module);
                return;
            }

            // If no successor is registered this call throws, so every chain needs a final link
            // that accepts every module.
            NextClassifier.Classify(module);
        }

        public abstract bool IsValid(IoCheckerModule module);
        public abstract void Handle(IoCheckerModule module);
    }
}
