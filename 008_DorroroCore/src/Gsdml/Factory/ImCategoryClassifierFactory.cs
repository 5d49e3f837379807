/*
 * Builds the classifier for category "IM", mapped to Other, whose sub-chain maps only "BA Send" to
 * ModularDiagnostics; other subcategories end at EndCategoryClassifier after the root has handled
 * the module.
 */
using Dorroro.Core.Gsdml.Classifiers;
using Dorroro.Core.Gsdml.Domain;
using Velteza.Gsdml.Domain;

namespace Dorroro.Core.Gsdml.Factory
{
    public class ImCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            ICategoryClassifier result = new StandardCategoryClassifier("IM", ModuleCategory.Other);
            result.RegisterSubClassifier(new StandardCategoryClassifier("BA Send", ModuleCategory.ModularDiagnostics))
                  .RegisterNextClassifier(new EndCategoryClassifier());

            return result;
        }
    }
}
