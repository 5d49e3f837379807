/*
 * Builds the classifier for category "AP-I technology", mapped to CommunicationModule. Its only
 * sub-link is a ModuleNameCategoryClassifier built from "IOL", "IoLinkMaster" and Io, followed by
 * EndCategoryClassifier.
 */
using Dorroro.Core.Gsdml.Classifiers;
using Dorroro.Core.Gsdml.Domain;
using Velteza.Gsdml.Domain;

namespace Dorroro.Core.Gsdml.Factory
{
    public class FestoCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            ICategoryClassifier result = new StandardCategoryClassifier("AP-I technology", ModuleCategory.CommunicationModule);
            result.RegisterSubClassifier(new ModuleNameCategoryClassifier("IOL", "IoLinkMaster", ModuleCategory.Io))
                  .RegisterNextClassifier(new EndCategoryClassifier());

            return result;
        }
    }
}
