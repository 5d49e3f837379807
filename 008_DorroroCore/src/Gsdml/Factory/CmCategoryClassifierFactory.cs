/*
 * Builds the classifier for category "CM", mapped to CommunicationModule, whose sub-chain tries
 * AS-Interface, an IO-Link entry, PtP Modules and Freeport Module before ending in
 * EndCategoryClassifier.
 */
using Dorroro.Core.Gsdml.Classifiers;
using Dorroro.Core.Gsdml.Domain;
using Velteza.Gsdml.Domain;

namespace Dorroro.Core.Gsdml.Factory
{
    public class CmCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            ICategoryClassifier result = new StandardCategoryClassifier("CM", ModuleCategory.CommunicationModule);
            // The second sub-link is a ModuleNameCategoryClassifier built from "IO-Link", "IO" and
            // Io; its own IsValid decides acceptance, and it is asked only after AS-Interface
            // rejects.
            result.RegisterSubClassifier(new StandardCategoryClassifier("AS-Interface", ModuleCategory.AsInterface))
                  .RegisterNextClassifier(new ModuleNameCategoryClassifier("IO-Link", "IO", ModuleCategory.Io))
                  .RegisterNextClassifier(new StandardCategoryClassifier("PtP Modules", ModuleCategory.PointToPoint))
                  .RegisterNextClassifier(new StandardCategoryClassifier("Freeport Module", ModuleCategory.TransmissionModule))
                  .RegisterNextClassifier(new EndCategoryClassifier());

            return result;
        }

    }
}
