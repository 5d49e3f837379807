/*
 * Builds the classifier for category "AL", mapped to DigitalInput; its sub-chain tries DI, DQ, AI,
 * AQ and IO in that order and stops at EndCategoryClassifier when none accepts.
 */
using Dorroro.Core.Gsdml.Classifiers;
using Dorroro.Core.Gsdml.Domain;
using Velteza.Gsdml.Domain;

namespace Dorroro.Core.Gsdml.Factory
{
    public class AlCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            ICategoryClassifier result = new StandardCategoryClassifier("AL", ModuleCategory.DigitalInput);
            // Each RegisterNextClassifier hangs its argument on the previous sub-link; the root
            // gets no NextClassifier here, because the caller splices it into a larger chain.
            result.RegisterSubClassifier(new StandardCategoryClassifier("DI", ModuleCategory.DigitalInput))
                  .RegisterNextClassifier(new StandardCategoryClassifier("DQ", ModuleCategory.DigitalInput))
                  .RegisterNextClassifier(new StandardCategoryClassifier("AI", ModuleCategory.AnalogInput))
                  .RegisterNextClassifier(new StandardCategoryClassifier("AQ", ModuleCategory.AnalogInput))
                  .RegisterNextClassifier(new StandardCategoryClassifier("IO", ModuleCategory.Io))
                  .RegisterNextClassifier(new EndCategoryClassifier());

            return result;
        }
    }
}
