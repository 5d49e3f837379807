namespace Dorroro.IoCheckerApplication.ControllerConfiguration
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;
    using ModulesInterop;
    using Dorroro.Domain;
    using Velteza.Common.Extensions;
    using Velteza.Network.Controller.Builders.Domain;

    /// <summary>
    /// Represents the io test configuration io module.
    /// </summary>
    /// <seealso cref="IProfinetConfigurationModule" />
    public class IoTestConfigurationModule : IProfinetConfigurationModule
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="IoTestConfigurationModule"/> class.
        /// </summary>
        public IoTestConfigurationModule()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IoTestConfigurationModule"/> class.
        /// </summary>
        /// <param name="module">The module.</param>
        public IoTestConfigurationModule(IoCheckerModule module)
        {
            this.Module = module;
            this.Api = this.Module.Module.Api;
            this.Slot = (ushort)this.Module.Module.SlotNumber;
            // The module ident number is stored as a hex string and converted to an unsigned
            // number.
            this.ModuleIdentNumber = this.Module.Module.ModuleIdentNumber.ConvertHexToUInt();

            this.CreateSubmodules(module);
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets the module Api.
        /// </summary>
        /// <value>
        /// The Api.
        /// </value>
        public uint Api { get; set; }

        /// <summary>
        /// Gets the module slot.
        /// </summary>
        /// <value>
        /// The slot.
        /// </value>
        public ushort Slot { get; set; }

        /// <summary>
        /// Gets the Controller Modules.
        /// </summary>
        /// <value>
        /// The Controller Modules.
        /// </value>
        [XmlIgnore]
        public IList<IProfinetConfigurationSubmodule> Submodules { get; set; }

        /// <summary>
        /// Gets the io test controller configuration submodules.
        /// </summary>
        /// <value>
        /// The io submodules.
        /// </value>
        public List<IoTestConfigurationSubmodule> IoSubmodules => this.Submodules.Cast<IoTestConfigurationSubmodule>().ToList();

        /// <summary>
        /// Gets the module ident number.
        /// </summary>
        /// <value>
        /// The module ident number.
        /// </value>
        public uint ModuleIdentNumber { get; set; }

        /// <summary>
        /// Gets the module.
        /// </summary>
        /// <value>
        /// The module.
        /// </value>
        [XmlIgnore]
        public IoCheckerModule Module { get; }

        #endregion

        #region private methods

        /// <summary>
        /// Creates the submodules.
        /// </summary>
        /// <param name="module">The module.</param>
        private void CreateSubmodules(IoCheckerModule module)
        {
            // An empty string means that no virtual submodule is selected.
            var virtualSubmoduleIdentNumber = module.SelectedVirtualSubmodule != null ? module.SelectedVirtualSubmodule.SubmoduleIdentNumber : string.Empty;

            this.Submodules = new List<IProfinetConfigurationSubmodule>();
            foreach (var submodule in module.Module.Submodules)
            {
                // Submodules not used for parametrization are left out of the configuration.
                if (submodule.IsUsedForParametrization)
                {
                    var serializableSubmodule = new IoTestConfigurationSubmodule(submodule);
                    // Only the first submodule takes the selected virtual submodule ident number,
                    // and only if that first submodule is used for parametrization.
                    if (module.Module.Submodules.First() == submodule && !string.IsNullOrEmpty(virtualSubmoduleIdentNumber))
                    {
                        serializableSubmodule.SubmoduleIdentNumber = virtualSubmoduleIdentNumber.ConvertHexToUInt();
                    }

                    this.Submodules.Add(serializableSubmodule);
                }
            }
        }

        #endregion
    }
}
