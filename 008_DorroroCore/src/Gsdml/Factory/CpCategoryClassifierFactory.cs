/*
 * Builds the classifier for category "CP", mapped to Gateway, with a one-entry sub-chain for
 * AS-Interface; any other subcategory falls through to EndCategoryClassifier, and the module keeps
 * only what the root's Handle did.
 */
using Dorroro.Core.Gsdml.Classifiers;
using Dorroro.Core.Gsdml.Domain;
using Velteza.Gsdml.Domain;

namespace Dorroro.Core.Gsdml.Factory
{
    public class CpCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            ICategoryClassifier result = new StandardCategoryClassifier("CP", ModuleCategory.Gateway);
            result.RegisterSubClassifier(new StandardCategoryClassifier("AS-Interface", ModuleCategory.AsInterface))
                  .RegisterNextClassifier(new EndCategoryClassifier());

            return result;
        }
    }
}
