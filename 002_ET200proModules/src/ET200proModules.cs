namespace ET200proModules
{
    using System;

    using global::ET200proModules.ViewCreators.Factories;

    using Microsoft.Practices.Prism.Modularity;

    using Dorroro.Domain;
    using IModule = Dorroro.Domain.IModule;

    using ModulesInterop;
    using ModulesInterop.Extensions;
    using ModulesInterop.ModuleTemplates;
    using ModulesInterop.ViewCreators.Domain;

    /// <summary>
    /// Class representation of ET200pro module.
    /// </summary>
    [Module(ModuleName = nameof(ET200proModules))]
    public class ET200proModules : ModuleBase
    {
        /// <summary>
        /// The view creator.
        /// </summary>
        private IModuleViewCreator viewCreator;
        
        /// <summary>
        /// Text Id of parameter "Port Configuration without S7-PCT"
        /// is used for enabling S7 communication.
        /// </summary>
        private const string Et200proPctToolParameterTextId = "Port Configuration without S7-PCT";

        /// <summary>
        /// Initializes a new instance of the <see cref="ET200proModules" /> class.
        /// </summary>
        /// <param name="moduleVisuals">The module visuals.</param>
        /// <param name="ioTestModuleSettings">The IO test module settings.</param>
        public ET200proModules(
            IModuleVisuals moduleVisuals,
            IIoTestModuleSettings ioTestModuleSettings)
            : base(moduleVisuals, ioTestModuleSettings)
        {
            // The whole creator chain is built once here and kept for the life of this module
            // instance.
            this.viewCreator = new ModuleCreatorsFactory().Create();
        }

        /// <summary>
        /// Registers the view creators and the PCT parameter setting for ET200pro stations.
        /// </summary>
        public override void Initialize()
        {
            this.InitializeModule((int)DeviceId.ET200pro, this.viewCreator.GetView);
            this.IoTestModuleSettings.RegisterParameterInitializationAction((ushort)DeviceId.ET200pro, this.SetPctConfiguration);
        }

        /// <summary>
        /// Sets the pct configuration.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="module">The module.</param>
        private void SetPctConfiguration(IDevice device, IModule module)
        {
            // Every parameter of every configuration record is visited, so all matching parameters
            // are switched on, not just the first.
            foreach (var record in module.ConfigurationRecords.Records)
            {
                foreach (var parameter in record.Parameters)
                {
                    // The null or empty check comes first because Contains would throw on a null
                    // TextId; a substring match also catches longer names.
                    if (!String.IsNullOrEmpty(parameter.TextId) &&
                        parameter.TextId.Contains(Et200proPctToolParameterTextId))
                    {
                        // Matching parameters are set to 1 whatever value they held before.
                        parameter.Value = 1;
                    }
                }
            }
        }
    }
}
