/*
 * Builds the chain that gives each IoCheckerModule its checker category. Create links the
 * classifiers in a fixed order and returns the first one. Calling Classify on that first link
 * walks the chain until a link accepts the module, so the order decides every conflict. The tests
 * run in this order: the head flag, then the ident-number lists, then the descriptive-category
 * mappings, and last a catch-all that marks the module Unknown.
 */
using ModulesInterop.CategoryClassification.Domain;
using ModulesInterop.CategoryClassification.Classifiers;

using Dorroro.Domain.Gsdml;
using Velteza.Gsdml.Domain;
using Velteza.Scanner.Domain.Utils;


namespace ModulesInterop.CategoryClassification.Factories
{
    public class ModuleCategoryClassifierFactory
    {
        /// <summary>
        /// Each call builds a new chain of new links, so separate chains share no state. The
        /// returned first link is the only way in, because links hold only a forward reference.
        /// </summary>
        public IModuleCategoryClassifier Create()
        {
            // Kept in a variable because the chained calls below return the last link added, not
            // the first. Returning that value instead would skip every earlier test.
            var headClassifier = new HeadModuleCategoryClassifier();

            // RegisterNextClassifier returns its argument, so each call appends to the previous
            // link and the chain is a straight list in reading order. Examples: a module with
            // IsHead set and an ident number in the unsupported list becomes Head. A module whose
            // ident number is in the IO-Link master list but whose Module.Category is Digital
            // becomes IOLinkMaster. A module with category Analog, IsHead unset and an ident
            // number in none of the lists becomes Analog. The end classifier must stay last: it
            // accepts everything, so any link after it would never run, and without it an
            // unmatched module reaches a null successor.
            headClassifier.RegisterNextClassifier(new UnsupportedModuleCategoryClassifier())
                .RegisterNextClassifier(new PowerModuleCategoryClassifier())
                .RegisterNextClassifier(new IoLinkMasterModuleCategoryClassifier())
                .RegisterNextClassifier(new Et200AlSendModuleCategoryClassifier())
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.Analog,        IoCheckerModuleCategory.Analog))
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.Digital,       IoCheckerModuleCategory.Digital))
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.ASI,           IoCheckerModuleCategory.ASiMaster))
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.Unsupported,   IoCheckerModuleCategory.Unsupported))
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.Power,         IoCheckerModuleCategory.Power))
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.SafetyFCode,   IoCheckerModuleCategory.Unsupported))
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.SafetyPDIoT,   IoCheckerModuleCategory.Unsupported))
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.SafetyMPBIoT,  IoCheckerModuleCategory.Unsupported))
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.TimeStamping,  IoCheckerModuleCategory.Unsupported))
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.StandardPDIoT, IoCheckerModuleCategory.Unsupported))
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.MpbIoT,        IoCheckerModuleCategory.Unsupported))
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.Safety,        IoCheckerModuleCategory.Unsupported))
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.SafetyPdCIR,   IoCheckerModuleCategory.Unsupported))
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.SmartMpbIoT,   IoCheckerModuleCategory.Unsupported))
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.IoLink,        IoCheckerModuleCategory.IOLinkMaster))
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.MSR5050,       IoCheckerModuleCategory.MotorStarter))
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.MSR5051,       IoCheckerModuleCategory.MotorStarter))
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.MSR5052,       IoCheckerModuleCategory.MotorStarter))
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.Inline,        IoCheckerModuleCategory.Terminator))
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.InterfaceModule,      IoCheckerModuleCategory.Unsupported))
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.TechnologyInterface,  IoCheckerModuleCategory.Unsupported))
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.ModuleFor31,          IoCheckerModuleCategory.Unsupported))
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.ModuleFor32,          IoCheckerModuleCategory.Unsupported))
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.UR20PN,        IoCheckerModuleCategory.Unsupported))
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.UR20IQ,        IoCheckerModuleCategory.Unsupported))
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.HCSHeadModule,    IoCheckerModuleCategory.HcsHeadModule))
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.HCSHeatingModule, IoCheckerModuleCategory.HcsHeatingModule))
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.HCSInterfaceModule,   IoCheckerModuleCategory.HcsInterfaceModule))
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.PneumaticPQ4VS,   IoCheckerModuleCategory.PneumaticPQxVS4))
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.PneumaticPQ8VS,   IoCheckerModuleCategory.PneumaticPQxVS8))
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.PneumaticPSUL,    IoCheckerModuleCategory.PneumaticPSUL))
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.PneumaticPSUR,    IoCheckerModuleCategory.PneumaticPSUR))
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.PneumaticPSUM,    IoCheckerModuleCategory.PneumaticPSUM))
                .RegisterNextClassifier(new StandardModuleCategoryClassifier(ModuleCategory.ProfibusModule,   IoCheckerModuleCategory.Profibus))
                .RegisterNextClassifier(new EndModuleCategoryClassifier());

            // A module whose descriptive category is in none of the mappings ends at the end link,
            // which overwrites its name and sets its category to Unknown. Every link from the
            // first category mapping onward reads module.Module, which must be non-null by then.
            return headClassifier;
        }
    }
}
