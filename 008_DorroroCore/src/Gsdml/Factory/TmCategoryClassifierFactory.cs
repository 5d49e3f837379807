/*
 * Builds the classifier for category "TM", mapped to TechnologyModule, whose sub-chain maps
 * Counting, PositionDetection, Weighing and FlowMeasurement to their categories and ends in
 * EndCategoryClassifier.
 */
using Dorroro.Core.Gsdml.Classifiers;
using Dorroro.Core.Gsdml.Domain;
using Velteza.Gsdml.Domain;

namespace Dorroro.Core.Gsdml.Factory
{
    public class TmCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            ICategoryClassifier result = new StandardCategoryClassifier("TM", ModuleCategory.TechnologyModule);
            // Each sub-link is asked in turn with the subcategory; when none accepts,
            // EndCategoryClassifier takes it and the module keeps whatever the root's Handle did.
            result.RegisterSubClassifier(new StandardCategoryClassifier("Counting", ModuleCategory.Counting))
                  .RegisterNextClassifier(new StandardCategoryClassifier("PositionDetection", ModuleCategory.PositionInput))
                  .RegisterNextClassifier(new StandardCategoryClassifier("Weighing", ModuleCategory.Weighing))
                  .RegisterNextClassifier(new StandardCategoryClassifier("FlowMeasurement", ModuleCategory.FlowMeasurement))
                  .RegisterNextClassifier(new EndCategoryClassifier());

            return result;
        }

    }
}
