/*
 * Builds the CM tree, whose root tests the key "CM" and yields CM_Function. A sub-chain refines it
 * into CM_AsInterface, CM_IOLink, CM_Point and CM_Freeport before the terminator. The IO-Link step
 * uses ModuleNameCategoryClassifier with two strings, "IO-Link" and "IO", unlike the single-key
 * StandardCategoryClassifier links around it.
 */
using Dorroro.Gsdml;
using Dorroro.Scanner.Infrastructure.TopologyUtils.CategoryClassification.Classifiers;
using Dorroro.Scanner.Infrastructure.TopologyUtils.CategoryClassification.Domain;

namespace Dorroro.Scanner.Communication.PacketConsuming.Factories
{
    /// <summary>
    /// Фабрика, создающая цепочку классификаторов для типа CM
    /// </summary>
    public class CmCategoryClassifierFactory
    {
        public ICategoryClassifier Create()
        {
            ICategoryClassifier classifier = new StandardCategoryClassifier("CM", ModuleCategory.CM_Function);
            classifier
                .RegisterSubClassifier(
                    new StandardCategoryClassifier("AS-Interface", ModuleCategory.CM_AsInterface))
                .RegisterNextClassifier(
                    new ModuleNameCategoryClassifier("IO-Link", "IO", ModuleCategory.CM_IOLink))
                .RegisterNextClassifier(
                    new StandardCategoryClassifier("PtP Modules", ModuleCategory.CM_Point))
                .RegisterNextClassifier(
                    new StandardCategoryClassifier("Freeport Module", ModuleCategory.CM_Freeport))
                .RegisterNextClassifier(
                    new EndCategoryClassifier());
            // The root is returned so the parent chain can register the whole tree as one link.
            return classifier;
        }
    }
}
