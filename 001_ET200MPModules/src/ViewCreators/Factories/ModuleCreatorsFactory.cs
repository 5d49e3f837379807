/*
 * Builds the ET200MP view-creator chain, linking creators in the order digital, analog, head,
 * unknown. Each creator carries the same device name and its own category.
 */
using ET200MPModules.Controls;
using ModulesInterop;
using ModulesInterop.ViewCreators.Creators;
using ModulesInterop.ViewCreators.Domain;

namespace ET200MPModules.ViewCreators.Factories
{
    public class ModuleCreatorsFactory
    {
        private const string DeviceName = "ET200MP";

        public IModuleViewCreator Create()
        {
            // This first creator is the head of the chain and is the object returned.
            IModuleViewCreator digitalModuleViewCreator =
                new StandardModuleViewCreator<DigitalModuleView>(DeviceName, IoCheckerModuleCategory.Digital);

            // Each RegisterNextCreator call is made on the value returned by the previous call,
            // which sets the order of the chain.
            digitalModuleViewCreator.RegisterNextCreator(new StandardModuleViewCreator<AnalogModuleView>(DeviceName,
                    IoCheckerModuleCategory.Analog))
                .RegisterNextCreator(
                    new StandardModuleViewCreator<HeadModuleView>(DeviceName, IoCheckerModuleCategory.Head))
                .RegisterNextCreator(new UnknownModuleViewCreator<UnknownModuleView>(DeviceName,
                    IoCheckerModuleCategory.Unknown));

            return digitalModuleViewCreator;
        }
    }
}
