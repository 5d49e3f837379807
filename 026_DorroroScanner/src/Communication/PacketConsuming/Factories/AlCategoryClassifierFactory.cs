/*
 * Builds a new classifier tree whose root tests the key "AL" and yields Dig_AIO, with five
 * refinements under it: "DI" and "DQ" give Dig_AIO, "AI" and "AQ" give Anlg_AIO, and "IO" gives
 * CM_IOLink. An EndCategoryClassifier closes the tree. CategoryClassifierFactory registers this
 * root as the last tree in its main chain.
 */
using Dorroro.Gsdml;
using Dorroro.Scanner.Infrastructure.TopologyUtils.CategoryClassification.Classifiers;
using Dorroro.Scanner.Infrastructure.TopologyUtils.CategoryClassification.Domain;

namespace Dorroro.Scanner.Communication.PacketConsuming.Factories
{
    public class AlCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            ICategoryClassifier classifier = new StandardCategoryClassifier("AL", ModuleCategory.Dig_AIO);
            // Each Register call is made on the object the previous call returned. The local
            // variable still holds the root, and that root is what the method returns, not the
            // tail.
            classifier
                .RegisterSubClassifier(
                    new StandardCategoryClassifier("DI", ModuleCategory.Dig_AIO))
                .RegisterNextClassifier(
                    new StandardCategoryClassifier("DQ", ModuleCategory.Dig_AIO))
                .RegisterNextClassifier(
                    new StandardCategoryClassifier("AI", ModuleCategory.Anlg_AIO))
                .RegisterNextClassifier(
                    new StandardCategoryClassifier("AQ", ModuleCategory.Anlg_AIO))
                .RegisterNextClassifier(
                    new StandardCategoryClassifier("IO", ModuleCategory.CM_IOLink))
                .RegisterNextClassifier(
                    new EndCategoryClassifier());
            return classifier;
        }
    }
}
