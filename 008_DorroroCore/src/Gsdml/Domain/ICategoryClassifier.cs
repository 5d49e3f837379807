/*
 * Defines a chain of module classifiers, where each one links to a next classifier and a
 * sub-classifier and offers a validity check, classification by category and handling.
 */
using Dorroro.Domain;

namespace Dorroro.Core.Gsdml.Domain
{
    public interface ICategoryClassifier
    {
        ICategoryClassifier NextClassifier { get; }
        ICategoryClassifier SubClassifier { get; }

        /// <summary>
        /// Both register methods return a classifier, so registrations can be written as one
        /// chained expression.
        /// </summary>
        ICategoryClassifier RegisterNextClassifier(ICategoryClassifier nextClassifier);
        ICategoryClassifier RegisterSubClassifier(ICategoryClassifier subClassifier);

        bool IsValid(IModule module, string category);
        void Classify(IModule module, string category, string subCategory = "");
        void Handle(IModule module);
    }
}
