/*
 * Builds the motor starter tree: a root keyed "Motor" that gives Motor_STC. It is refined by
 * "Direct" to Motor_STC_Direct and by "Reversing" to Motor_STC_Reverse, then closed by an
 * EndCategoryClassifier.
 */
using Dorroro.Gsdml;
using Dorroro.Scanner.Infrastructure.TopologyUtils.CategoryClassification.Classifiers;
using Dorroro.Scanner.Infrastructure.TopologyUtils.CategoryClassification.Domain;

namespace Dorroro.Scanner.Communication.PacketConsuming.Factories
{
    public class MotorStarterCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            ICategoryClassifier classifier = new StandardCategoryClassifier("Motor", ModuleCategory.Motor_STC);
            classifier
                .RegisterSubClassifier(
                    new StandardCategoryClassifier("Direct", ModuleCategory.Motor_STC_Direct))
                .RegisterNextClassifier(
                    new StandardCategoryClassifier("Reversing", ModuleCategory.Motor_STC_Reverse))
                .RegisterNextClassifier(
                    new EndCategoryClassifier());
            // Returning the root rather than the tail lets CategoryClassifierFactory register the
            // whole tree as one link of its chain.
            return classifier;
        }
    }
}
