namespace ET200proModules.ViewCreators.Creators
{
    using ModulesInterop;
    using ModulesInterop.ViewCreators.Domain;
    using Dorroro.Domain;
    using Dorroro.Utilities.Extensions;

    /// <summary>
    /// Picks a dedicated view for one head module, matched by order number rather than by category.
    /// </summary>
    internal class Im1543HeadModuleCreator : ModuleViewCreator
    {
        /// <summary>
        /// The known order number
        /// </summary>
        private const string OrderNumber = "6ES7 154-3AB00-0AB0";

        /// <summary>
        /// The known module value
        /// </summary>
        private const string ModuleName = "ET200pro Head";

        /// <summary>
        /// Creates the view.
        /// </summary>
        /// <param name="module">The module.</param>
        /// <returns>
        /// Module
        /// </returns>
        public override IModuleView CreateView(IoCheckerModule module)
        {
            IModuleViewModel moduleViewModel = module.ResolveModuleViewModel();

            // The view model is wrapped together with the fixed display name and the device ID, so
            // the view sees all three.
            IModuleViewModelContainer moduleContainer = new ModuleViewModelContainer(ModuleName, module.Device.DeviceID, moduleViewModel);

            return new Im1543HeadModuleView { DataContext = moduleContainer };
        }

        /// <summary>
        /// Determines whether this instance can create the module.
        /// </summary>
        /// <param name="module">The module.</param>
        /// <returns>
        ///   <c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsValid(IoCheckerModule module)
        {
            // Only the order number from the IM record decides the match, whatever category the
            // module has.
            return module.Module.IMRecord.OrderID.IsOrderNumberEqualTo(OrderNumber);
        }
    }
}
