/*
 * Builds the HCS module view creator chain. It has standard creators for the heating, interface,
 * head and empty categories, ends with an unknown-module creator, and gives each one the same
 * device name.
 */
namespace HCS4X00Modules.ViewCreators.Factories
{
    using Hcs4X00Modules;
    using ModulesInterop.ViewCreators.Creators;
    using ModulesInterop.ViewCreators.Domain;
    using ModulesInterop;

    public class ModuleCreatorsFactory
    {
        const string DeviceName = "HCS";

        public IModuleViewCreator Create()
        {
            var standardModuleViewCreator = new StandardModuleViewCreator<AnalogModuleView>(DeviceName, IoCheckerModuleCategory.HcsHeatingModule);
            // Each RegisterNextCreator call is made on what the previous call returned. Create
            // returns the first, heating-module creator as the head of the chain.
            standardModuleViewCreator.RegisterNextCreator(new StandardModuleViewCreator<InterfaceModuleView>(DeviceName, IoCheckerModuleCategory.HcsInterfaceModule))
                .RegisterNextCreator(new StandardModuleViewCreator<HeadModuleView>(DeviceName, IoCheckerModuleCategory.HcsHeadModule))
                .RegisterNextCreator(new StandardModuleViewCreator<EmptyModuleView>(DeviceName, IoCheckerModuleCategory.Empty))
                .RegisterNextCreator(new UnknownModuleViewCreator<UnknownModuleView>(DeviceName, IoCheckerModuleCategory.Unknown));
            return standardModuleViewCreator;
        }
    }
}
