/*
 * Builds the classifier for category "IO Module", mapped to IoModule, whose sub-chain maps Input
 * to Inputs, Output to Outputs and Mixed to NoCategory.
 */
using Dorroro.Core.Gsdml.Classifiers;
using Dorroro.Core.Gsdml.Domain;
using Velteza.Gsdml.Domain;

namespace Dorroro.Core.Gsdml.Factory
{
    public class IoModuleCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            ICategoryClassifier result = new StandardCategoryClassifier("IO Module", ModuleCategory.IoModule);
            // Unmatched subcategories reach EndCategoryClassifier; the root's NextClassifier is
            // set later by the top-level chain.
            result.RegisterSubClassifier(new StandardCategoryClassifier("Input", ModuleCategory.Inputs))
                  .RegisterNextClassifier(new StandardCategoryClassifier("Output", ModuleCategory.Outputs))
                  .RegisterNextClassifier(new StandardCategoryClassifier("Mixed", ModuleCategory.NoCategory))
                  .RegisterNextClassifier(new EndCategoryClassifier());

            return result;
        }

    }
}
