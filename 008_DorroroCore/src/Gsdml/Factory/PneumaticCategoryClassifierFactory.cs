/*
 * Builds the classifier for category "Pneu", mapped to Pneu, with a seven-entry sub-chain ended by
 * EndCategoryClassifier.
 */
using Dorroro.Core.Gsdml.Classifiers;
using Dorroro.Core.Gsdml.Domain;
using Velteza.Gsdml.Domain;

namespace Dorroro.Core.Gsdml.Factory
{
    public class PneumaticCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            ICategoryClassifier result = new StandardCategoryClassifier("Pneu", ModuleCategory.Pneu);
            // PQ4VS4 and PQ8VS4 map to InOutputs, and PQ8VS8 and PQ16VS8 map to PneuValves. PSU-L,
            // PSU-R and PSU-M each get a separate category (Psu, PsuR, PsuM). The first accepting
            // link in this order wins.
            result.RegisterSubClassifier(new StandardCategoryClassifier("PQ4VS4", ModuleCategory.InOutputs))
                  .RegisterNextClassifier(new StandardCategoryClassifier("PQ8VS4", ModuleCategory.InOutputs))
                  .RegisterNextClassifier(new StandardCategoryClassifier("PQ8VS8", ModuleCategory.PneuValves))
                  .RegisterNextClassifier(new StandardCategoryClassifier("PQ16VS8", ModuleCategory.PneuValves))
                  .RegisterNextClassifier(new StandardCategoryClassifier("PSU-L", ModuleCategory.Psu))
                  .RegisterNextClassifier(new StandardCategoryClassifier("PSU-R", ModuleCategory.PsuR))
                  .RegisterNextClassifier(new StandardCategoryClassifier("PSU-M", ModuleCategory.PsuM))
                  .RegisterNextClassifier(new EndCategoryClassifier());

            return result;
        }

    }
}
