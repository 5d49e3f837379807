/*
 * Builds the TM tree: a root keyed "TM" giving Prg_TM. It is refined by "Counting",
 * "PositionDetection" and "Weighing" to Count_TM, Posdet_TM and Weigh_TM, then closed by the
 * terminator. CategoryClassifierFactory registers this root after the Motor tree and before the AL
 * tree.
 */
using Dorroro.Gsdml;
using Dorroro.Scanner.Infrastructure.TopologyUtils.CategoryClassification.Classifiers;
using Dorroro.Scanner.Infrastructure.TopologyUtils.CategoryClassification.Domain;

namespace Dorroro.Scanner.Communication.PacketConsuming.Factories
{
    public class TmCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            ICategoryClassifier classifier = new StandardCategoryClassifier("TM", ModuleCategory.Prg_TM);
            classifier
                .RegisterSubClassifier(
                    new StandardCategoryClassifier("Counting", ModuleCategory.Count_TM))
                .RegisterNextClassifier(
                    new StandardCategoryClassifier("PositionDetection", ModuleCategory.Posdet_TM))
                .RegisterNextClassifier(
                    new StandardCategoryClassifier("Weighing", ModuleCategory.Weigh_TM))
                .RegisterNextClassifier(
                    new EndCategoryClassifier());
            return classifier;
        }
    }
}
