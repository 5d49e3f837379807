/*
 * Builds the classifier for category "DI", mapped to DigitalInput. Its sub-chain maps F-DI to
 * SafetyDigitalInput and DI to DigitalInput, so a subcategory that repeats the category is also
 * covered, and it stops at EndCategoryClassifier.
 */
using Dorroro.Core.Gsdml.Classifiers;
using Dorroro.Core.Gsdml.Domain;
using Velteza.Gsdml.Domain;

namespace Dorroro.Core.Gsdml.Factory
{
    public class DiCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            ICategoryClassifier result = new StandardCategoryClassifier("DI", ModuleCategory.DigitalInput);
            result.RegisterSubClassifier(new StandardCategoryClassifier("F-DI", ModuleCategory.SafetyDigitalInput))
                  .RegisterNextClassifier(new StandardCategoryClassifier("DI", ModuleCategory.DigitalInput))
                  .RegisterNextClassifier(new EndCategoryClassifier());

            return result;
        }

    }
}
