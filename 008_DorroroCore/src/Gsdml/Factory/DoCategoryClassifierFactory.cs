/*
 * Builds the classifier for category "DO", mapped to DigitalInput, with a sub-chain that maps F-DO
 * and F-DQ to SafetyDigitalInput and DO and DQ to DigitalInput.
 */
using Dorroro.Core.Gsdml.Classifiers;
using Dorroro.Core.Gsdml.Domain;
using Velteza.Gsdml.Domain;

namespace Dorroro.Core.Gsdml.Factory
{
    public class DoCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            ICategoryClassifier result = new StandardCategoryClassifier("DO", ModuleCategory.DigitalInput);
            // The sub-links are tried in this order; the closing EndCategoryClassifier accepts any
            // other subcategory and does nothing with it.
            result.RegisterSubClassifier(new StandardCategoryClassifier("F-DO", ModuleCategory.SafetyDigitalInput))
                  .RegisterNextClassifier(new StandardCategoryClassifier("F-DQ", ModuleCategory.SafetyDigitalInput))
                  .RegisterNextClassifier(new StandardCategoryClassifier("DO", ModuleCategory.DigitalInput))
                  .RegisterNextClassifier(new StandardCategoryClassifier("DQ", ModuleCategory.DigitalInput))
                  .RegisterNextClassifier(new EndCategoryClassifier());

            return result;
        }

    }
}
