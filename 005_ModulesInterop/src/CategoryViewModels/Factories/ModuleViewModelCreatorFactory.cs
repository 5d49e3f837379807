/*
 * Assembles the fixed creator chain that maps modules to view models and returns its head.
 * Creators are tried in registration order and the first match wins. Several categories share one
 * view model type, such as Head and HcsHeadModule, the two PQ pneumatic categories and the three
 * PSU ones. Each creator keeps its own cached view model, so shared types still yield separate
 * instances per category.
 */
using ModulesInterop.ModuleTemplates.PneumaticModule.ViewModels;
using ModulesInterop.CategoryViewModels.Creators;
using ModulesInterop.CategoryViewModels.Domain;
using ModulesInterop.ModuleTemplates.AnalogModule.ViewModels;
using ModulesInterop.ModuleTemplates.ASiModule.ViewModels;
using ModulesInterop.ModuleTemplates.CombinedModule.ViewModels;
using ModulesInterop.ModuleTemplates.DigitalModule.ViewModels;
using ModulesInterop.ModuleTemplates.HeadModule.ViewModels;
using ModulesInterop.ModuleTemplates.HeatingModule.ViewModels;
using ModulesInterop.ModuleTemplates.IoLinkMasterModule.ViewModels;
using ModulesInterop.ModuleTemplates.MotorStarterModule.ViewModels;
using ModulesInterop.ModuleTemplates.PowerModule.ViewModels;
using ModulesInterop.ModuleTemplates.TerminatorModule.ViewModels;
using ModulesInterop.ModuleTemplates.UnknownModule.ViewModels;

namespace ModulesInterop.CategoryViewModels.Factories
{
    public class ModuleViewModelCreatorFactory
    {
        /// <summary>
        /// Every call builds fresh creators, so view model caches are not shared between chains
        /// returned by different calls.
        /// </summary>
        public IModuleViewModelCreator Create()
        {
            // Head of the chain and the object callers hold and call Create on.
            var analogModuleCreator = new StandardModuleViewModelCreator<AnalogModuleViewModel>(IoCheckerModuleCategory.Analog);

            // RegisterNextCreator returns the creator it was given, so each call in this cascade
            // links the previous creator to the next one rather than all to the analog creator.
            // Order matters: the combined creator, matching on device ID 774 instead of category,
            // is reached only for modules whose category none of the earlier creators claimed. It
            // comes before Unsupported. The end creator accepts anything and so has to stay last,
            // or creators after it could never be reached.
            analogModuleCreator
                .RegisterNextCreator(new StandardModuleViewModelCreator<DigitalModuleViewModel>(IoCheckerModuleCategory.Digital))
                .RegisterNextCreator(new StandardModuleViewModelCreator<UnknownModuleViewModel>(IoCheckerModuleCategory.Empty))
                .RegisterNextCreator(new StandardModuleViewModelCreator<HeadModuleViewModel>(IoCheckerModuleCategory.Head))
                .RegisterNextCreator(new StandardModuleViewModelCreator<PowerModuleViewModel>(IoCheckerModuleCategory.Power))
                .RegisterNextCreator(new StandardModuleViewModelCreator<TerminatorModuleViewModel>(IoCheckerModuleCategory.Terminator))
                .RegisterNextCreator(new StandardModuleViewModelCreator<ASiModuleViewModel>(IoCheckerModuleCategory.ASiMaster))
                .RegisterNextCreator(new StandardModuleViewModelCreator<IoLinkMasterViewModel>(IoCheckerModuleCategory.IOLinkMaster))
                .RegisterNextCreator(new StandardModuleViewModelCreator<MotorStarterViewModel>(IoCheckerModuleCategory.MotorStarter))
                .RegisterNextCreator(new StandardModuleViewModelCreator<HeadModuleViewModel>(IoCheckerModuleCategory.HcsHeadModule))
                .RegisterNextCreator(new StandardModuleViewModelCreator<InterfaceHeatingModuleViewModel>(IoCheckerModuleCategory.HcsInterfaceModule))
                .RegisterNextCreator(new StandardModuleViewModelCreator<HeatingModuleViewModel>(IoCheckerModuleCategory.HcsHeatingModule))
                .RegisterNextCreator(new StandardModuleViewModelCreator<PneumaticPqModuleViewModel>(IoCheckerModuleCategory.PneumaticPQxVS4))
                .RegisterNextCreator(new StandardModuleViewModelCreator<PneumaticPqModuleViewModel>(IoCheckerModuleCategory.PneumaticPQxVS8))
                .RegisterNextCreator(new StandardModuleViewModelCreator<PneumaticPsuModuleViewModel>(IoCheckerModuleCategory.PneumaticPSUL))
                .RegisterNextCreator(new StandardModuleViewModelCreator<PneumaticPsuModuleViewModel>(IoCheckerModuleCategory.PneumaticPSUR))
                .RegisterNextCreator(new StandardModuleViewModelCreator<PneumaticPsuModuleViewModel>(IoCheckerModuleCategory.PneumaticPSUM))
                .RegisterNextCreator(new StandardModuleViewModelCreator<UnknownModuleViewModel>(IoCheckerModuleCategory.Profibus))
                .RegisterNextCreator(new CombinedModuleViewModelCreator(774, IoCheckerModuleCategory.Combined))
                .RegisterNextCreator(new StandardModuleViewModelCreator<UnknownModuleViewModel>(IoCheckerModuleCategory.Unsupported))
                .RegisterNextCreator(new EndModuleViewModelCreator<UnknownModuleViewModel>(IoCheckerModuleCategory.Unknown));

            // Returning only the head is enough because every later creator is reachable through
            // the NextCreator links.
            return analogModuleCreator;
        }
    }
}
