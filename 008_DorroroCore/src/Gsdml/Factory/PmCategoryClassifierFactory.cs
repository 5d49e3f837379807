/*
 * Builds the classifier for category "PM", mapped to ProcessModule. Its sub-chain maps F-PM to
 * FailSafeModule, repeats PM as ProcessModule so that subcategory is covered too, and ends in
 * EndCategoryClassifier.
 */
using Dorroro.Core.Gsdml.Classifiers;
using Dorroro.Core.Gsdml.Domain;
using Velteza.Gsdml.Domain;

namespace Dorroro.Core.Gsdml.Factory
{
    public class PmCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            ICategoryClassifier result = new StandardCategoryClassifier("PM", ModuleCategory.ProcessModule);
            result.RegisterSubClassifier(new StandardCategoryClassifier("F-PM", ModuleCategory.FailSafeModule))
                  .RegisterNextClassifier(new StandardCategoryClassifier("PM", ModuleCategory.ProcessModule))
                  .RegisterNextClassifier(new EndCategoryClassifier());

            return result;
        }

    }
}
