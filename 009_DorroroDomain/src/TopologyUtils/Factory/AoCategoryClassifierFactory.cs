/*
 * Builds the category classifier for AO: a root "AO" classifier with category II, whose
 * sub-classifier chain tries F-AO and F-AQ (category VII) before the plain AO and AQ (category
 * II). The chain is closed by an EndCategoryClassifier, and each call builds new instances.
 */
using Dorroro.Domain.TopologyUtils.Classifiers;
using Dorroro.Domain.TopologyUtils.Domain;
using Velteza.Gsdml.Domain;

namespace Dorroro.Domain.TopologyUtils.Factory
{
    public class AoCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            ICategoryClassifier categoryClassifier = new StandardCategoryClassifier("AO", ModuleCategory.CATEGORY_II);

            categoryClassifier.RegisterSubClassifier(new StandardCategoryClassifier("F-AO", ModuleCategory.CATEGORY_VII))
                              .RegisterNextClassifier(new StandardCategoryClassifier("F-AQ", ModuleCategory.CATEGORY_VII))
                              .RegisterNextClassifier(new StandardCategoryClassifier("AO", ModuleCategory.CATEGORY_II))
                              .RegisterNextClassifier(new StandardCategoryClassifier("AQ", ModuleCategory.CATEGORY_II))
                              .RegisterNextClassifier(new EndCategoryClassifier());

            return categoryClassifier;
        }
    }
}
