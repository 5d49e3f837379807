/*
 * Contract for a classification chain link. Classify runs Handle on the first link whose IsValid
 * accepts the module and otherwise follows NextClassifier.
 */
namespace ModulesInterop.CategoryClassification.Domain
{
    public interface IModuleCategoryClassifier
    {
        IModuleCategoryClassifier NextClassifier { get; }
        IModuleCategoryClassifier RegisterNextClassifier(IModuleCategoryClassifier nextClassifier);
        bool IsValid(IoCheckerModule module);
        void Classify(IoCheckerModule module);
        void Handle(IoCheckerModule module);
    }
}
