/*
 * Builds the view-creator set for ET200pro stations: one creator per module category, each tied to
 * the "ET200pro" device name and a view type, linked together through RegisterNextCreator calls.
 * The order of registration is fixed in code, with the order-number-specific IM154-3 head creator
 * placed ahead of the generic head creator and the unknown-module creator placed last. The result
 * is handed to ET200proModules, which passes its GetView to InitializeModule.
 */
namespace ET200proModules.ViewCreators.Factories
{
    using global::ET200proModules.ViewCreators.Creators;

    using ModulesInterop;
    using ModulesInterop.ViewCreators.Creators;
    using ModulesInterop.ViewCreators.Domain;

    /// <summary>
    /// Class representation of module creators factory.
    /// </summary>
    public class ModuleCreatorsFactory
    {
        /// <summary>
        /// Name of device.
        /// </summary>
        private const string DeviceName = "ET200pro";

        /// <summary>
        /// Creates all creators.
        /// </summary>
        /// <returns><see cref="IModuleViewCreator"/></returns>
        public IModuleViewCreator Create()
        {
            // The digital creator is built first and stays the head of the sequence; every other
            // creator is attached behind it.
            var digitalModuleCreator = new StandardModuleViewCreator<DigitalModuleView>(
                DeviceName,
                IoCheckerModuleCategory.Digital);

            // Each RegisterNextCreator call is made on the value returned by the one before, so
            // the creators end up linked in the order written here.
            digitalModuleCreator
                .RegisterNextCreator(
                    new StandardModuleViewCreator<AnalogModuleView>(
                        DeviceName,
                        IoCheckerModuleCategory.Analog))
                .RegisterNextCreator(
                    new StandardModuleViewCreator<EmptySlotView>(
                        DeviceName,
                        IoCheckerModuleCategory.Empty))
                .RegisterNextCreator(
                    new StandardModuleViewCreator<IoLinkMasterModuleView>(
                        DeviceName,
                        IoCheckerModuleCategory.IOLinkMaster))
                .RegisterNextCreator(new Im1543HeadModuleCreator())
                .RegisterNextCreator(
                    new StandardModuleViewCreator<HeadModuleView>(
                        DeviceName,
                        IoCheckerModuleCategory.Head))
                .RegisterNextCreator(
                    new StandardModuleViewCreator<PowerModuleView>(
                        DeviceName,
                        IoCheckerModuleCategory.Power))
                .RegisterNextCreator(
                    new StandardModuleViewCreator<UnsupportedModuleView>(
                        DeviceName,
                        IoCheckerModuleCategory.Unsupported))
                .RegisterNextCreator(
                    new UnknownModuleViewCreator<UnknownModuleView>(
                        DeviceName,
                        IoCheckerModuleCategory.Unknown));

            // Only the digital creator is returned, so the other creators are reachable only
            // through the registrations made on it above.
            return digitalModuleCreator;
        }
    }
}
