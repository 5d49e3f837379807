/*
 * Builds the classifier for category "AO", mapped to AnalogInput; its sub-chain maps F-AO and F-AQ
 * to SafetyAnalogInput and AO and AQ to AnalogInput.
 */
using Dorroro.Core.Gsdml.Classifiers;
using Dorroro.Core.Gsdml.Domain;
using Velteza.Gsdml.Domain;

namespace Dorroro.Core.Gsdml.Factory
{
    public class AoCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            ICategoryClassifier result = new StandardCategoryClassifier("AO", ModuleCategory.AnalogInput);
            // Sub-links are tried in registration order. The last one, EndCategoryClassifier,
            // accepts any leftover subcategory without handling it.
            result.RegisterSubClassifier(new StandardCategoryClassifier("F-AO", ModuleCategory.SafetyAnalogInput))
                  .RegisterNextClassifier(new StandardCategoryClassifier("F-AQ", ModuleCategory.SafetyAnalogInput))
                  .RegisterNextClassifier(new StandardCategoryClassifier("AO", ModuleCategory.AnalogInput))
                  .RegisterNextClassifier(new StandardCategoryClassifier("AQ", ModuleCategory.AnalogInput))
                  .RegisterNextClassifier(new EndCategoryClassifier());

            return result;
        }
    }
}
