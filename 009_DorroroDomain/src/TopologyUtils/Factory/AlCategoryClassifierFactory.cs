/*
 * Builds the category classifier for AL: a root StandardCategoryClassifier for "AL" with category
 * I, whose sub-classifier chain tries DI and DQ (category I), AI and AQ (category II), then IO
 * (category X), in that order. The chain is closed by an EndCategoryClassifier, and each call
 * builds new instances.
 */
using Dorroro.Domain.TopologyUtils.Classifiers;
using Dorroro.Domain.TopologyUtils.Domain;
using Velteza.Gsdml.Domain;

namespace Dorroro.Domain.TopologyUtils.Factory
{
    public class AlCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            ICategoryClassifier categoryClassifier = new StandardCategoryClassifier("AL", ModuleCategory.CATEGORY_I);

            categoryClassifier.RegisterSubClassifier(new StandardCategoryClassifier("DI", ModuleCategory.CATEGORY_I))
                              .RegisterNextClassifier(new StandardCategoryClassifier("DQ", ModuleCategory.CATEGORY_I))
                              .RegisterNextClassifier(new StandardCategoryClassifier("AI", ModuleCategory.CATEGORY_II))
                              .RegisterNextClassifier(new StandardCategoryClassifier("AQ", ModuleCategory.CATEGORY_II))
                              .RegisterNextClassifier(new StandardCategoryClassifier("IO", ModuleCategory.CATEGORY_X))
                              .RegisterNextClassifier(new EndCategoryClassifier());

            return categoryClassifier;
        }
    }
}
