/*
 * Builds the classifier for category "AQ" with the same sub-mappings as the AO factory, but it
 * tries F-AQ before F-AO and AQ before AO.
 */
using Dorroro.Core.Gsdml.Classifiers;
using Dorroro.Core.Gsdml.Domain;
using Velteza.Gsdml.Domain;

namespace Dorroro.Core.Gsdml.Factory
{
    public class AqCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            ICategoryClassifier result = new StandardCategoryClassifier("AQ", ModuleCategory.AnalogInput);
            // Only the root's NextClassifier stays null; the caller must set it before a category
            // this root rejects can reach it.
            result.RegisterSubClassifier(new StandardCategoryClassifier("F-AQ", ModuleCategory.SafetyAnalogInput))
                  .RegisterNextClassifier(new StandardCategoryClassifier("F-AO", ModuleCategory.SafetyAnalogInput))
                  .RegisterNextClassifier(new StandardCategoryClassifier("AQ", ModuleCategory.AnalogInput))
                  .RegisterNextClassifier(new StandardCategoryClassifier("AO", ModuleCategory.AnalogInput))
                  .RegisterNextClassifier(new EndCategoryClassifier());

            return result;
        }
    }
}
