using Dorroro.Domain;

namespace Dorroro.Scanner.Infrastructure.TopologyUtils.CategoryClassification.Domain
{
    /// <summary>
    /// Модулю выставляется аттрибут, соответствующий устройству, например, "DI" или "PTP Module".
    /// Поиск аттрибута удобно делать цепочкой. У цепочки есть две ветви: 
    /// одна соответствует типам, также может иметь <see cref="SubClassifier"/>
    /// необходимо для категорий DI и DO, однако у них одна иерархия типов
    /// вторая ветвь <see cref="NextClassifier"/>, которая выбирается, если в ветви 
    /// subclassifier вернули false.
    /// </summary>
    public interface ICategoryClassifier
    {
        /// <summary>
        /// The classifier tried next at the same level when this one or its sub-chain does not
        /// match. It is chosen only after the sub branch returned false.
        /// </summary>
        ICategoryClassifier NextClassifier { get; }
        ICategoryClassifier SubClassifier { get; }

        ICategoryClassifier RegisterNextClassifier(ICategoryClassifier nextClassifier);
        /// <summary>
        /// Attaches a chain of finer categories that is consulted after this classifier matches.
        /// The factories call the next registration method on its return value.
        /// </summary>
        ICategoryClassifier RegisterSubClassifier(ICategoryClassifier subClassifier);
        /// <summary>
        /// Decides whether the module matches this classifier's category.
        /// </summary>
        bool IsValid(IModule module, string category);
        /// <summary>
        /// Sets the category and an optional subCategory on the module. An empty subCategory is the
        /// default.
        /// </summary>
        void Classify(IModule module, string category, string subCategory = "");
        void Handle(IModule module);
    }
}
