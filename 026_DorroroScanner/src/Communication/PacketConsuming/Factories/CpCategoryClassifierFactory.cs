/*
 * Builds the CP tree: a root testing "CP" that yields CM_Master, with one "AS-Interface"
 * refinement yielding CM_AsInterface, then the terminator. The CM tree holds a separate instance
 * with the same "AS-Interface" key.
 */
using Dorroro.Gsdml;
using Dorroro.Scanner.Infrastructure.TopologyUtils.CategoryClassification.Classifiers;
using Dorroro.Scanner.Infrastructure.TopologyUtils.CategoryClassification.Domain;

namespace Dorroro.Scanner.Communication.PacketConsuming.Factories
{
    public class CpCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            ICategoryClassifier classifier = new StandardCategoryClassifier("CP", ModuleCategory.CM_Master);
            classifier
                .RegisterSubClassifier(
                    new StandardCategoryClassifier("AS-Interface", ModuleCategory.CM_AsInterface))
                .RegisterNextClassifier(
                    new EndCategoryClassifier());
            return classifier;
        }
    }
}
