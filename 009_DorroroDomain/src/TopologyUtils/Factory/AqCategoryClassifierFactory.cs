/*
 * Builds the category classifier for AQ, mirroring the AO factory: a root "AQ" classifier with
 * category II, whose sub-chain tries F-AQ and F-AO (category VII) before AQ and AO (category II).
 * The chain is closed by an EndCategoryClassifier.
 */
using Dorroro.Domain.TopologyUtils.Classifiers;
using Dorroro.Domain.TopologyUtils.Domain;
using Velteza.Gsdml.Domain;

namespace Dorroro.Domain.TopologyUtils.Factory
{
    public class AqCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            ICategoryClassifier categoryClassifier = new StandardCategoryClassifier("AQ", ModuleCategory.CATEGORY_II);

            categoryClassifier.RegisterSubClassifier(new StandardCategoryClassifier("F-AQ", ModuleCategory.CATEGORY_VII))
                              .RegisterNextClassifier(new StandardCategoryClassifier("F-AO", ModuleCategory.CATEGORY_VII))
                              .RegisterNextClassifier(new StandardCategoryClassifier("AQ", ModuleCategory.CATEGORY_II))
                              .RegisterNextClassifier(new StandardCategoryClassifier("AO", ModuleCategory.CATEGORY_II))
                              .RegisterNextClassifier(new EndCategoryClassifier());

            return categoryClassifier;
        }
    }
}
