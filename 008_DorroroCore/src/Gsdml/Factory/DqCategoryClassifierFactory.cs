/*
 * Builds the classifier for category "DQ" with the same mappings as the DO factory, but with F-DQ
 * tried before F-DO and DQ before DO in the sub-chain.
 */
using Dorroro.Core.Gsdml.Classifiers;
using Dorroro.Core.Gsdml.Domain;
using Velteza.Gsdml.Domain;

namespace Dorroro.Core.Gsdml.Factory
{
    public class DqCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            ICategoryClassifier result = new StandardCategoryClassifier("DQ", ModuleCategory.DigitalInput);
            // The root's NextClassifier is left empty here and is set when the caller appends the
            // next top-level link.
            result.RegisterSubClassifier(new StandardCategoryClassifier("F-DQ", ModuleCategory.SafetyDigitalInput))
                  .RegisterNextClassifier(new StandardCategoryClassifier("F-DO", ModuleCategory.SafetyDigitalInput))
                  .RegisterNextClassifier(new StandardCategoryClassifier("DQ", ModuleCategory.DigitalInput))
                  .RegisterNextClassifier(new StandardCategoryClassifier("DO", ModuleCategory.DigitalInput))
                  .RegisterNextClassifier(new EndCategoryClassifier());

            return result;
        }
    }
}
