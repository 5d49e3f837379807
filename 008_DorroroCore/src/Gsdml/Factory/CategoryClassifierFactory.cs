/*
 * Assembles the top-level classifier chain that takes a module's category: each link is tried in
 * the order written and the first that accepts wins. Plain StandardCategoryClassifier links map
 * one category string to a ModuleCategory, while links built by the other factories bring their
 * own sub-chain for the subcategory. Because RegisterNextClassifier returns its argument, a
 * spliced factory root becomes the link whose NextClassifier the following call sets, which is why
 * those factories leave their root's next empty. The chain closes with EndCategoryClassifier, so a
 * category that nothing accepts ends there and no Handle changes the module.
 */
using Dorroro.Core.Gsdml.Classifiers;
using Dorroro.Core.Gsdml.Domain;
using Velteza.Gsdml.Domain;

namespace Dorroro.Core.Gsdml.Factory
{
    public class CategoryClassifierFactory
    {
        /// <summary>
        /// Every link, including those from the sub-factories, is created with new on each call, so
        /// separate calls return chains that share no objects.
        /// </summary>
        public ICategoryClassifier Create()
        {
            // This is the head of the chain and the object returned; callers start Classify here,
            // so "Interface" is tested before any other category.
            ICategoryClassifier result = new StandardCategoryClassifier("Interface", ModuleCategory.Other);
            // Order decides ties: when two links could accept the same category, the earlier one
            // handles it. For example, a category that none of the links up to "PS" accepts passes
            // through each IsValid in turn, including spliced factory roots such as "IO Module"
            // and "AQ", before the "PS" link is asked. Entries such as "Mixed", "IO" and "PM" also
            // occur inside sub-chains, but there they are only checked against the subcategory
            // after their parent accepts.
            result.RegisterNextClassifier(new StandardCategoryClassifier("ERTEC200PDEVKit", ModuleCategory.Other))
                  .RegisterNextClassifier(new StandardCategoryClassifier("Frequency converter", ModuleCategory.Drive))
                  .RegisterNextClassifier(new StandardCategoryClassifier("MSI local", ModuleCategory.Multisensorinterface))
                  .RegisterNextClassifier(new StandardCategoryClassifier("MSO local", ModuleCategory.MultisensorOutput))
                  .RegisterNextClassifier(new StandardCategoryClassifier("Coupler", ModuleCategory.Coupler))
                  .RegisterNextClassifier(new StandardCategoryClassifier("e-Starter", ModuleCategory.SingleFunctionModule))
                  .RegisterNextClassifier(new IoModuleCategoryClassifierFactory().Create())
                  .RegisterNextClassifier(new StandardCategoryClassifier("DataRecord", ModuleCategory.DeviceInformation))
                  .RegisterNextClassifier(new AqCategoryClassifierFactory().Create())
                  .RegisterNextClassifier(new AiCategoryClassifierFactory().Create())
                  .RegisterNextClassifier(new AoCategoryClassifierFactory().Create())
                  .RegisterNextClassifier(new StandardCategoryClassifier("Mixed", ModuleCategory.NoCategory))
                  .RegisterNextClassifier(new StandardCategoryClassifier("Test", ModuleCategory.Test))
                  .RegisterNextClassifier(new StandardCategoryClassifier("Backplane", ModuleCategory.Backplane))
                  .RegisterNextClassifier(new CmCategoryClassifierFactory().Create())
                  .RegisterNextClassifier(new DqCategoryClassifierFactory().Create())
                  .RegisterNextClassifier(new DiCategoryClassifierFactory().Create())
                  .RegisterNextClassifier(new DoCategoryClassifierFactory().Create())
                  .RegisterNextClassifier(new IDTCategoryClassifierFactory().Create())
                  .RegisterNextClassifier(new FestoCategoryClassifierFactory().Create())
                  .RegisterNextClassifier(new StandardCategoryClassifier("RFID", ModuleCategory.Rfid))
                  .RegisterNextClassifier(new StandardCategoryClassifier("PS", ModuleCategory.PowerSupply))
                  .RegisterNextClassifier(new StandardCategoryClassifier("HCS", ModuleCategory.MasterFunctionality))
                  .RegisterNextClassifier(new StandardCategoryClassifier("TOK_DAP", ModuleCategory.MasterFunctionality))
                  .RegisterNextClassifier(new StandardCategoryClassifier("CIM", ModuleCategory.CommunicationInterfaceModule))
                  .RegisterNextClassifier(new StandardCategoryClassifier("POM", ModuleCategory.Pom))
                  .RegisterNextClassifier(new ImCategoryClassifierFactory().Create())
                  .RegisterNextClassifier(new StandardCategoryClassifier("extension", ModuleCategory.Other))
                  .RegisterNextClassifier(new PmCategoryClassifierFactory().Create())
                  .RegisterNextClassifier(new StandardCategoryClassifier("Server", ModuleCategory.Server))
                  .RegisterNextClassifier(new StandardCategoryClassifier("Special", ModuleCategory.SystemRedundancy))
                  .RegisterNextClassifier(new StandardCategoryClassifier("FM", ModuleCategory.FailureManager))
                  .RegisterNextClassifier(new StandardCategoryClassifier("SENSE", ModuleCategory.Sensor))
                  .RegisterNextClassifier(new StandardCategoryClassifier("POS-INPUT", ModuleCategory.PositionalInput))
                  .RegisterNextClassifier(new StandardCategoryClassifier("Flow sensor", ModuleCategory.FlowSensor))
                  .RegisterNextClassifier(new StandardCategoryClassifier("BusAdapter", ModuleCategory.BusAdapter))
                  .RegisterNextClassifier(new StandardCategoryClassifier("IO", ModuleCategory.Io))
                  .RegisterNextClassifier(new StandardCategoryClassifier("PA", ModuleCategory.Pa))
                  .RegisterNextClassifier(new PneumaticCategoryClassifierFactory().Create())
                  .RegisterNextClassifier(new CpCategoryClassifierFactory().Create())
                  .RegisterNextClassifier(new MotorStarterCategoryClassifierFactory().Create())
                  .RegisterNextClassifier(new TmCategoryClassifierFactory().Create())
                  .RegisterNextClassifier(new AlCategoryClassifierFactory().Create())
                  .RegisterNextClassifier(new StandardCategoryClassifier("IDT_MODULE_NAME", ModuleCategory.Other))
                  .RegisterNextClassifier(new StandardCategoryClassifier("Failsafe Module", ModuleCategory.Other))
                  .RegisterNextClassifier(new EndCategoryClassifier());
            // Returns the head; the sub-factory roots built above are reachable only through this
            // chain.
            return result;
        }
    }
}
