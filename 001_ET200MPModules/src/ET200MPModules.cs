/*
 * Prism module for the ET200MP device. The constructor builds the view-creator chain once, and
 * Initialize registers the device's integer id together with that chain's GetView method, so view
 * requests for this device go through the chain.
 */
using Microsoft.Practices.Prism.Modularity;
using ModulesInterop;
using ModulesInterop.Extensions;
using ModulesInterop.ModuleTemplates;
using ModulesInterop.ViewCreators.Domain;

namespace ET200MPModules
{
    using global::ET200MPModules.ViewCreators.Factories;
    
    [Module(ModuleName = "ET200MPModules")]
    public class ET200MPModules : ModuleBase
    {
        private IModuleViewCreator viewCreator;

        public ET200MPModules(IModuleVisuals moduleVisuals, IIoTestModuleSettings ioTestModuleSettings) : base(moduleVisuals, ioTestModuleSettings)
        {
            // The chain is built here, so it already exists by the time Prism calls Initialize.
            viewCreator = new ModuleCreatorsFactory().Create();
        }

        public override void Initialize()
        {
            // GetView is passed as a delegate and is not called at this point.
            this.InitializeModule((int)DeviceId.ET200MP, this.viewCreator.GetView);
        }
    }
}
