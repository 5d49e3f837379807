/*
 * Builds the classifier for category "AI", whose sub-chain maps the subcategories F-AI,
 * EnergyMeter and AI and ends in EndCategoryClassifier.
 */
using Dorroro.Core.Gsdml.Classifiers;
using Dorroro.Core.Gsdml.Domain;
using Velteza.Gsdml.Domain;

namespace Dorroro.Core.Gsdml.Factory
{
    public class AiCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            ICategoryClassifier result = new StandardCategoryClassifier("AI", ModuleCategory.AnalogInput);
            // RegisterSubClassifier returns the sub-link, so the calls after it extend the
            // sub-chain; the root's NextClassifier is left for the caller to set.
            result.RegisterSubClassifier(new StandardCategoryClassifier("F-AI", ModuleCategory.SafetyAnalogInput))
                  .RegisterNextClassifier(new StandardCategoryClassifier("EnergyMeter", ModuleCategory.Powermeter))
                  .RegisterNextClassifier(new StandardCategoryClassifier("AI", ModuleCategory.AnalogInput))
                  .RegisterNextClassifier(new EndCategoryClassifier());

            return result;
        }

    }
}
