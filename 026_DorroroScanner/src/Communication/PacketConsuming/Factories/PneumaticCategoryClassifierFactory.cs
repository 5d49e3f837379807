/*
 * Builds the pneumatic tree: a root keyed "Pneu" that gives Pneumatic_Module, with seven
 * refinements under it and a closing EndCategoryClassifier. CategoryClassifierFactory registers
 * this root first among the nested trees, ahead of CP, CM, Motor, TM and AL.
 */
using Dorroro.Gsdml;
using Dorroro.Scanner.Infrastructure.TopologyUtils.CategoryClassification.Classifiers;
using Dorroro.Scanner.Infrastructure.TopologyUtils.CategoryClassification.Domain;

namespace Dorroro.Scanner.Communication.PacketConsuming.Factories
{
    public class PneumaticCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            ICategoryClassifier classifier = new StandardCategoryClassifier("Pneu", ModuleCategory.Pneumatic_Module);
            // The four valve keys map to two categories: "PQ4VS4" and "PQ8VS4" share
            // Pneumatic_Valve, while "PQ8VS8" and "PQ16VS8" share Pneumatic_Valve_PGC. Each of
            // "PSU-L", "PSU-R" and "PSU-M" maps to its own supply category.
            classifier
                .RegisterSubClassifier(
                    new StandardCategoryClassifier("PQ4VS4", ModuleCategory.Pneumatic_Valve))
                .RegisterNextClassifier(
                    new StandardCategoryClassifier("PQ8VS4", ModuleCategory.Pneumatic_Valve))
                .RegisterNextClassifier(
                    new StandardCategoryClassifier("PQ8VS8", ModuleCategory.Pneumatic_Valve_PGC))
                .RegisterNextClassifier(
                    new StandardCategoryClassifier("PQ16VS8", ModuleCategory.Pneumatic_Valve_PGC))
                .RegisterNextClassifier(
                    new StandardCategoryClassifier("PSU-L", ModuleCategory.Pneumatic_PSupply_Left))
                .RegisterNextClassifier(
                    new StandardCategoryClassifier("PSU-R", ModuleCategory.Pneumatic_PSupply_Right))
                .RegisterNextClassifier(
                    new StandardCategoryClassifier("PSU-M", ModuleCategory.Pneumatic_PSupply_PDC))
                .RegisterNextClassifier(
                    new EndCategoryClassifier());
            return classifier;
        }
    }
}
