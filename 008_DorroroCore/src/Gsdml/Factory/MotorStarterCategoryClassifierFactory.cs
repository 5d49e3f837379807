/*
 * Builds the classifier for category "Motor", mapped to SingleFunctionModule, with a sub-chain
 * that maps Direct to MotorDirect and Reversing to MotorReversing. Any other subcategory ends in
 * EndCategoryClassifier.
 */
using Dorroro.Core.Gsdml.Classifiers;
using Dorroro.Core.Gsdml.Domain;
using Velteza.Gsdml.Domain;

namespace Dorroro.Core.Gsdml.Factory
{
    public class MotorStarterCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            ICategoryClassifier result = new StandardCategoryClassifier("Motor", ModuleCategory.SingleFunctionModule);
            result.RegisterSubClassifier(new StandardCategoryClassifier("Direct", ModuleCategory.MotorDirect))
                  .RegisterNextClassifier(new StandardCategoryClassifier("Reversing", ModuleCategory.MotorReversing))
                  .RegisterNextClassifier(new EndCategoryClassifier());

            return result;
        }

    }
}
